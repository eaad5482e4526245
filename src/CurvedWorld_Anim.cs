/*
 * Drives the bend values of the CurvedWorld_Controller on Main Camera. At start it can set a fixed
 * random X and/or Y bend, except in reward levels. Then, each frame while the game runs, it can
 * sweep X between its two limits and Y between plus and minus its limit. Each sweep reverses
 * direction once a limit is passed. The sweeps start from 0 and overwrite any fixed value on the
 * same axis.
 */
using UnityEngine;

public class CurvedWorld_Anim : MonoBehaviour
{
    public bool IsFixedCurved_X;
    public bool IsFixedCurved_Y;

    public bool CurvedWorld_X_Move;
    /// <summary>
    /// These bound both the fixed pick and the sweep. The sweep turns down above UpLimit and up
    /// below DownLimit, so it oscillates only when UpLimit is the larger.
    /// </summary>
    public float CurvedWorld_X_UpLimit;
    public float CurvedWorld_X_DownLimit;
    public float CurvedWorld_X_Speed;

    public bool CurvedWorld_Y_Move;
    /// <summary>
    /// Y uses a symmetric range from minus to plus this value.
    /// </summary>
    public float CurvedWorld_Y_Limit;
    public float CurvedWorld_Y_Speed;


    private VacuumShaders.CurvedWorld.CurvedWorld_Controller _CurvedWorld_Controller;
    /// <summary>
    /// Sweep positions start at 0, not at the fixed random value.
    /// </summary>
    private float CurvedWorld_X;
    private float CurvedWorld_Y;
    /// <summary>
    /// Direction flags: the X sweep starts increasing and the Y sweep starts decreasing.
    /// </summary>
    private bool CurvedWorld_Up = true;
    private bool CurvedWorld_Left = true;

    // Use this for initialization
    void Start()
    {
        _CurvedWorld_Controller = GameObject.Find("Main Camera").GetComponent<VacuumShaders.CurvedWorld.CurvedWorld_Controller>();
        FixedCurved();
    }

    // Update is called once per frame
    void Update()
    {
        Anim();
    }

    //影响物体的弯曲度（固定值，不需要动态改变）
    private void FixedCurved()
    {
        if (IsFixedCurved_X && !RewardLevel._RewardLevel.IsRewardLevel)
        {
            // The float overload of Random.Range includes both ends.
            _CurvedWorld_Controller._V_CW_Bend_X = Random.Range(CurvedWorld_X_UpLimit, CurvedWorld_X_DownLimit);
        }
        if (IsFixedCurved_Y && !RewardLevel._RewardLevel.IsRewardLevel)
        {
            _CurvedWorld_Controller._V_CW_Bend_Y = Random.Range(-CurvedWorld_Y_Limit, CurvedWorld_Y_Limit);
        }
    }

    //影响物体的弯曲度(动态改变值)
    private void Anim()
    {
        if (Manager._Manager.IsStart)
        {
            //X轴
            if (CurvedWorld_X_Move)
            {
                //往右弯
                if (!CurvedWorld_Up)
                {
                    // A limit can be overshot by one frame's step. For example, speed 10 at 0.02 s
                    // per frame moves 0.2, so X can pass a limit by up to 0.2 before turning.
                    CurvedWorld_X -= Time.deltaTime * CurvedWorld_X_Speed;
                    //此时已经超过了最右边了，则记录下来，并且改变方向
                    if (CurvedWorld_X < CurvedWorld_X_DownLimit)
                    {
                        CurvedWorld_Up = true;
                    }
                }
                else//往左弯
                {
                    CurvedWorld_X += Time.deltaTime * CurvedWorld_X_Speed;
                    //此时已经超过了最左边了，则记录下来，并且改变方向
                    if (CurvedWorld_X > CurvedWorld_X_UpLimit)
                    {
                        CurvedWorld_Up = false;
                    }
                }
                // Pushed to the controller every frame while the sweep is on.
                _CurvedWorld_Controller._V_CW_Bend_X = CurvedWorld_X;
            }

            //Y轴
            if (CurvedWorld_Y_Move)
            {
                //往左弯
                if (CurvedWorld_Left)
                {
                    CurvedWorld_Y -= Time.deltaTime * CurvedWorld_Y_Speed;
                    //此时已经超过了最左边了，则记录下来，并且改变方向
                    if (CurvedWorld_Y < -CurvedWorld_Y_Limit)
                    {
                        CurvedWorld_Left = false;
                    }
                }
                else//往右弯
                {
                    CurvedWorld_Y += Time.deltaTime * CurvedWorld_Y_Speed;
                    //此时已经超过了最右边了，则记录下来，并且改变方向
                    if (CurvedWorld_Y > CurvedWorld_Y_Limit)
                    {
                        CurvedWorld_Left = true;
                    }
                }
                _CurvedWorld_Controller._V_CW_Bend_Y = CurvedWorld_Y;
            }
        }
    }
}
