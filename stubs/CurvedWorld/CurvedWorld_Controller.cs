// Stand-in for the Curved World shader controller: nothing is rendered, so it only holds the
// bend values the scripts set.
namespace VacuumShaders.CurvedWorld
{
    public class CurvedWorld_Controller : UnityEngine.MonoBehaviour
    {
        public float _V_CW_Bend_X;
        public float _V_CW_Bend_Y;
    }
}
