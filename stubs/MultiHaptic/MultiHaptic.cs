// Stand-in for the MultiHaptic device plugin: there is no vibration motor here, so each pulse
// is printed.
using UnityEngine;

public static class MultiHaptic
{
    public static void HapticHeavy() => Debug.Log("MultiHaptic: heavy");
    public static void HapticLight() => Debug.Log("MultiHaptic: light");
}
