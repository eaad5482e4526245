/*
 * Controls the player's hole: it moves with arrow keys or one-finger drags, is clamped inside a
 * rectangle every frame, and pulls tagged roadblocks toward a point below itself with an impulse.
 * A fill meter from 0 to 1 grows through CountBigFill. Going past 1 enlarges the hole, raises the
 * pull strength and calls BallCtrl.NoEnemy(true), and a 0.01 s repeating tick then drains the
 * meter until it drops below 0 and the hole shrinks back. The meter is saved in Die and restored
 * in Start and ReStart. Input is read only while Manager.IsStart is set, but clamping runs every
 * frame.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class HoleCtrl : MonoBehaviour
{
    public float Speed;             //黑洞移动速度
    /// <summary>
    /// Packing: x is max X, y is min X, z is max Z, w is min Z; ChangeLimit replaces all four at
    /// once.
    /// </summary>
    public Vector4 MoveLimit;       //移动限制
    /// <summary>
    /// Impulse magnitude given to roadblocks entering the trigger; BecomeBig raises it to 15000 and
    /// BecomeLittle restores 2000.
    /// </summary>
    int EatSpeed = 2000;            //吞噬速度
    
    Transform MyTransform;          //本人的Transoform
    Vector3 HolePosLess;            //将障碍物吸到脚下
    Rigidbody _Rigidbody;           //本人的刚体
    BallCtrl _BallCtrl;
    bool IsBiged;                   //处于变大状态
    Image BigSign;                  //变大的进度条
    float BigFillAmount;            //进度条滑动距离
    Vector3 FirstPos;               //初始位置
    Vector3 MoveDirection;          //移动方向
    float DistanceToCenter;         //到中心的距离
    
    //加入Layer为了将已经被吸到脚底的障碍物正确显示出来
    int LayerOnEnter = 9;
    int LayerOnExit = 11;

    //中心位置
    Vector3 CenterPos = new Vector3(0, 0.43f, 22);

    void Start()
    {
        MyTransform = transform;
        // Only y is fixed here; OnTriggerEnter fills x and z from the hole's current position, so
        // the pull target sits one unit below the hole.
        HolePosLess.y = MyTransform.position.y - 1.0f;      // 吞噬线-- 必须要比这个线高度一米才会被吞
        _Rigidbody = GetComponent<Rigidbody>();
        // GameObject.Find returns null when nothing is named "Ball", and GetComponent on it then
        // throws.
        _BallCtrl = GameObject.Find("Ball").GetComponent<BallCtrl>();
        FirstPos = MyTransform.position;
        BigSign = transform.Find("Canvas/BigSign").GetComponent<Image>();
        
        //读取保存的大对象槽
        if (PlayerPrefs.HasKey("BigFill"))
        {
            // Going through CountBigFill keeps the clamp and the bar in step. A saved 1 leaves the
            // meter full without enlarging, because only values above 1 call BecomeBig.
            CountBigFill(PlayerPrefs.GetFloat("BigFill"));
        }

        //奖励关卡
        if (RewardLevel._RewardLevel.IsRewardLevel)
        {
            // Reward-level bounds: X from -7 to 7, Z from 11 to 33.
            ChangeLimit(new Vector4(7, -7, 33, 11));  // 改变黑洞可活动限制
        }
    }

    void Update()
    {
        if (Manager._Manager.IsStart)
        {
            TestMove();
            TouchCtrl();  
        }
        // Outside the IsStart check so inertia left from a touch release is still bounded after
        // play stops.
        MoveLimitCtrl();     //移动限制
    }

    //键盘控制移动
    void TestMove()
    {
        if(Input.GetKey(KeyCode.UpArrow))
        {
            MoveCtrl(Vector2.up);
        }
        if (Input.GetKey(KeyCode.DownArrow))
        {
            MoveCtrl(Vector2.down);
        }
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            MoveCtrl(Vector2.left);
        }
        if (Input.GetKey(KeyCode.RightArrow))
        {
            MoveCtrl(Vector2.right);
        }
        if(Input.GetKeyDown(KeyCode.Space))
        {
            BecomeBig();
        }
    }

    void TouchCtrl()
    {
        if(Input.touchCount == 1)
        {
            if(Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // Zeroed on each drag frame so inertia from an earlier release does not add to the
                // finger-driven translation.
                _Rigidbody.velocity = Vector3.zero;
                if(Input.GetTouch(0).deltaPosition != Vector2.zero)
                {
                    MoveCtrl(Input.GetTouch(0).deltaPosition);
                }
            }
            if(Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // MoveDirection still holds the delta from the last Moved frame. Example: delta
                // (4,-2) with Speed 5 gives the force (200, 0, -100).
                _Rigidbody.AddForce(MoveDirection * Speed * 10.0f);    //开始惯性移动
            }
        }
    }


    //移动控制
    //FingerDirection --  上下方向就是鼠标在X轴上的 增减量，或触摸输入在Y轴上的增减量
    //FingerDirection --  左右方向就是鼠标在Y轴上的 增减量，或触摸输入在X轴上的增减量
    void MoveCtrl(Vector2 FingerDirection)
    {
          // Screen X maps to world X and screen Y to world Z; MoveDirection.y stays 0. Translate
          // defaults to local space, so this relies on the hole's rotation.
          MoveDirection.x = FingerDirection.x;
          MoveDirection.z = FingerDirection.y;
        // Each check blocks only motion heading further past its own bound, so the hole can always
        // move back inward.
        if (MoveDirection.x >= 0)
        {
            if(MyTransform.position.x < MoveLimit.x)
            {
                MyTransform.Translate(MoveDirection * Time.deltaTime * Speed);
            }
        }
        if (MoveDirection.x <= 0)
        {
            if(MyTransform.position.x >MoveLimit.y)
            {
                MyTransform.Translate(MoveDirection * Time.deltaTime * Speed);
            }
        }
        // The limits are on Z; when both x tests pass the hole moves more than once in one frame.
        if (MoveDirection.z >= 0)
        {
            if (MyTransform.position.z < MoveLimit.z)
            {
                MyTransform.Translate(MoveDirection * Time.deltaTime * Speed);
            }
        }
        if (MoveDirection.z <= 0)
        {
            if (MyTransform.position.z > MoveLimit.w)
            {
                MyTransform.Translate(MoveDirection * Time.deltaTime * Speed);
            }
        }
    }

    //移动限制 是否超出范围
    void MoveLimitCtrl()
    {
       
        if(MyTransform.position.x > MoveLimit.x)
        {
            // Snapping also resets y to 0.43, the hole's fixed height.
            MyTransform.position = new Vector3(MoveLimit.x, 0.43f, MyTransform.position.z);
        }
        if (MyTransform.position.x < MoveLimit.y)
        {
            MyTransform.position = new Vector3(MoveLimit.y, 0.43f, MyTransform.position.z);
        }
        if (MyTransform.position.z > MoveLimit.z)
        {
            MyTransform.position = new Vector3(MyTransform.position.x, 0.43f, MoveLimit.z);
        }
        if (MyTransform.position.z < MoveLimit.w)
        {
            MyTransform.position = new Vector3(MyTransform.position.x, 0.43f, MoveLimit.w);
        }
    }


    //吞噬障碍物  会吞噬大的障碍物（小方块就是大的障碍物）
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Roadblock") || other.gameObject.CompareTag("Roadblock_Color"))
        {
            // Places the roadblock directly under the root of its own hierarchy, dropping any
            // intermediate parent.
            other.transform.SetParent(other.transform.root);      //设置根对象管理所有的障碍物
            HolePosLess.x = MyTransform.position.x;          //吸引位置的x与 黑洞X相同  z同  y不变
            HolePosLess.z = MyTransform.position.z;          //y已经设置过不变
            //直接使用碰撞面积会让鼠硬碰硬吞  所以添加吸引虚点
            if (other.GetComponent<Rigidbody>() == null)   //如果刚体不存在
            {
                // A roadblock without physics gets a body here so the impulse can act on it.
                other.gameObject.AddComponent<Rigidbody>();
                // An impulse of 2000 on mass 1000 changes velocity by 2 units/s toward the pull
                // point; when big, 15000 gives 15.
                other.gameObject.GetComponent<Rigidbody>().mass = 1000;
                other.gameObject.GetComponent<Rigidbody>().AddForce((HolePosLess - other.transform.position).normalized * EatSpeed, ForceMode.Impulse);
            }
            else//否则
            {
                other.gameObject.GetComponent<Rigidbody>().mass = 1000;
                other.gameObject.GetComponent<Rigidbody>().AddForce((HolePosLess - other.transform.position).normalized * EatSpeed, ForceMode.Impulse);
            }
            other.gameObject.layer = LayerOnEnter;   // 吞噬线： layer改为9吞噬线
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Roadblock") || other.gameObject.CompareTag("Roadblock_Color"))
        {
            // A block that re-enters the trigger is set back to layer 9 and pulled again.
            other.gameObject.layer = LayerOnExit;   //  吞噬线：  layer改为11吞噬线
        }
    }

    //计算大的对象槽
    public void CountBigFill(float Fill)
    {
        // While big, positive fills are ignored so the meter can only drain; negative drain ticks
        // still pass.
        if (IsBiged && Fill > 0)
            return;

        // Example: 0.9 + 0.2 = 1.1, clamped to 1, and BecomeBig runs. Each drain tick then
        // subtracts 0.003, so from 1 the meter goes below 0 after 334 ticks, nominally about 3.3
        // s.
        BigFillAmount += Fill;
        if (BigFillAmount > 1)
        {
            BigFillAmount = 1;
            BecomeBig();
        }
        else if (BigFillAmount < 0)
        {
            BigFillAmount = 0;
            BecomeLittle();
            // Ends the drain, and BecomeBig restarts it on the next enlargement. Without it, ticks
            // would keep landing in this branch and call BecomeLittle again.
            CancelInvoke("InvokeLittle");
        }
        BigSign.fillAmount = BigFillAmount;
    }

    void BecomeBig()
    {
        // Guard stops a second InvokeRepeating from stacking when Space or the meter triggers
        // while the hole is already big.
        if (!IsBiged)
        {
            IsBiged = true;
            EatSpeed = 15000;
            transform.DOScale(new Vector3(6, 0.1f, 6), 1.0f).SetEase(Ease.OutBounce);
            transform.Find("SuckEffect").gameObject.SetActive(true);
            // On reward levels the wider bounds set in Start are kept.
            if (!RewardLevel._RewardLevel.IsRewardLevel)
                ChangeLimit(new Vector4(3.1f, -3.1f, 22, 4.0f));
            // Zero delay, so the first drain tick runs right away.
            InvokeRepeating("InvokeLittle", 0, 0.01f);
            _BallCtrl.NoEnemy(true);
        }
    }

    void InvokeLittle()
    {
        // On reward levels the tick does nothing, so the hole stays big until another CountBigFill
        // call lowers the meter.
        if(!RewardLevel._RewardLevel.IsRewardLevel)
            CountBigFill(-0.003f);
    }

    void BecomeLittle()
    {
        IsBiged = false;
        EatSpeed = 2000;
        transform.DOScale(new Vector3(2.5f, 0.1f, 2.5f), 1.0f);
        transform.Find("SuckEffect").gameObject.SetActive(false);
        // Normal-size bounds: X from -3.7 to 3.7, Z from 4 to 22; while big, X narrows to ±3.1.
        ChangeLimit(new Vector4(3.7f, -3.7f, 22, 4.0f));
        _BallCtrl.NoEnemy(false);
    }

    public void Die()
    {
        _Rigidbody.velocity = Vector3.zero;
        // Saved so that Start after a scene reload restores the meter.
        PlayerPrefs.SetFloat("BigFill", BigFillAmount);
    }

    //当失败之后重新开始
    public void ReStart()
    {
        MyTransform.position = FirstPos;
        // The meter is still held after a revive, so only the difference to the saved value is
        // added.
        if (PlayerPrefs.HasKey("BigFill"))
            CountBigFill(PlayerPrefs.GetFloat("BigFill") - BigFillAmount);
    }

    //改变范围限制
    public void ChangeLimit(Vector4 Limit)
    {
        MoveLimit = Limit;
    }

}
