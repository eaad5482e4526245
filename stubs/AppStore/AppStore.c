/* Stand-in for the iOS native plugin behind AppStoreManager._GoToAppStore: there is no store
   review sheet here, so it says that it was asked for one. */
#include <stdio.h>

void _GoToAppStore(void)
{
    printf("AppStore: review requested\n");
    fflush(stdout);
}
