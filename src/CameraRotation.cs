/*
 * Orbits the camera in place. Update turns mouse drags, touch drags, the scroll wheel and pinches
 * into a target yaw (x), a clamped pitch (y) and a target field of view, and LateUpdate eases the
 * real transform and Camera toward those targets every frame. After more than two seconds without
 * the left button held, an idle mode spins the yaw slowly at zero pitch until the button is
 * pressed again. Desktop and mobile platforms are read by separate branches, and all input is
 * skipped while IPointerOverUI.Instance reports the pointer over a UI object. Reset jumps straight
 * back to a fixed starting view.
 */
using UnityEngine;
public class CameraRotation : MonoBehaviour
{

    #region 新增
    /// <summary>
    /// Pitch limits in degrees, enforced by ClampAngle after every drag.
    /// </summary>
    private float y_Min_Limit = -40f;
    private float y_Max_Limit = 60f;

    /// <summary>
    /// Scales the per-frame easing fraction in LateUpdate; the field of view eases at twice this
    /// rate.
    /// </summary>
    private float LerpSpeed = 15f;//插值速度

    /// <summary>
    /// Target yaw (x) and pitch (y) in degrees, combined into rotation, which LateUpdate follows.
    /// </summary>
    private float x = 0.0f;
    private float y = 0.0f;
    private Quaternion rotation;
    private Vector3 position;

    /// <summary>
    /// Fieldofview is the target FOV, kept between these bounds in steps of FieldofviewSpeed; it
    /// also scales drag speed, so a zoomed-in view turns more slowly.
    /// </summary>
    private float MaxFieldofview = 90f;
    private float MinFieldofview = 50f;
    private float FieldofviewSpeed = 2f;
    private float Fieldofview;
    /// <summary>
    /// Idle timer in seconds. Pressing the button or scrolling resets it, and passing 2 turns on
    /// auto-rotation.
    /// </summary>
    [System.NonSerialized]
    public float SelfRotaTime;
    /// <summary>
    /// Allows one-finger rotation only after a touch has begun. A second finger clears it, so
    /// lifting one finger at the end of a pinch does not turn the view until a new touch begins.
    /// </summary>
    private bool IsChange;

    /// <summary>
    /// 滑动坐标，用于检查是否放大或者缩小。放大true，缩小false
    /// </summary>
    Vector2 oldPosition1 = new Vector2();
    Vector2 oldPosition2 = new Vector2();

    private bool IsMove = true;
    /// <summary>
    /// While true, Update only advances the yaw and ignores drag, scroll and pinch input.
    /// </summary>
    private bool IsSelfRota;
    #endregion
    // Use this for initialization
    void Start()
    {
        if (MaxFieldofview < MinFieldofview)
        {
            Debug.LogError("相机大小范围设置错误，最大数值不能小于最小数值！");
        }
        Vector3 Angle = this.transform.eulerAngles;
        // Euler x (tilt) goes into y and Euler y (turn) into x, matching the Quaternion.Euler(y,
        // x, 0) calls below.
        y = Angle.x;
        x = Angle.y;
        rotation = this.transform.rotation;
        // Starting the target at the camera's current FOV keeps LateUpdate from easing toward some
        // other value on the first frame.
        Fieldofview = this.transform.GetComponent<Camera>().fieldOfView;
    }

    public void Reset()
    {
        x = 0;
        y = 0;
        SelfRotaTime = 0;
        rotation = Quaternion.Euler(0f, 0f, 0f);
        this.transform.rotation = rotation;
        // Rotation and FOV are written straight to the transform and Camera, so Reset snaps
        // instead of easing. The FOV of 60 lies inside the 50..90 range used by zooming.
        Fieldofview = 60;
        this.GetComponent<Camera>().fieldOfView = Fieldofview;
        IsSelfRota = false;
    }
    // Update is called once per frame
    void Update()
    {
        // Returning here also leaves the idle timer unchanged while the pointer is over UI.
        if (IPointerOverUI.Instance.IsPointerOverUIObject())
        {
            return;
        }
        if (Input.GetMouseButton(0))
        {
            IsSelfRota = false;
            SelfRotaTime = 0;
        }
        if (!IsSelfRota)
        {
            // Example: with no button held for 2.1 s, the timer passes 2, auto-rotation starts and
            // the timer restarts from 0.
            SelfRotaTime += Time.deltaTime;
            if (SelfRotaTime > 2)
            {
                IsSelfRota = true;
                SelfRotaTime = 0;
            }
        }
        if (IsSelfRota)
        {
            // Yaw grows by 5 degrees per second. Pitch is forced to 0, so the view levels out as
            // it spins.
            x += Time.deltaTime * 5;
            y = 0;
            rotation = Quaternion.Euler(y, x, 0);
           
        }
        else
        {
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)//PC
            {
                if (Input.GetMouseButton(0))
                {
                    if (GlobeClass.IsTouch)
                    {
                        // Turn amount = axis movement × FOV × factor. Example: Mouse X of 1 at FOV
                        // 60 with factor 0.04 lowers the yaw by 2.4 degrees; this touch path uses
                        // 0.01 instead.
                        x -= MouseMoveClass.MoveX() * Fieldofview * 0.01f;
                        y += MouseMoveClass.MoveY() * Fieldofview * 0.01f;
                    }
                    else
                    {
                        x -= Input.GetAxis("Mouse X") * Fieldofview * 0.04f;
                        y += Input.GetAxis("Mouse Y") * Fieldofview * 0.04f;
                    }

                    // Only pitch is limited; yaw may grow without bound.
                    y = ClampAngle(y, y_Min_Limit, y_Max_Limit);

                    rotation = Quaternion.Euler(y, x, 0);
                }

                if (Input.GetAxis("Mouse ScrollWheel") > 0)//滚动滚轮 
                {
                    SelfRotaTime = 0;
                    // The FOV moves by 2 on each frame the wheel turns. Because the limit is
                    // checked before the step, starting from 60 it stops at exactly 50 or 90.
                    if (Fieldofview > MinFieldofview)
                    {
                        Fieldofview -= FieldofviewSpeed;
                    }
                }
                else if (Input.GetAxis("Mouse ScrollWheel") < 0)//滚动滚轮 
                {
                    SelfRotaTime = 0;
                    if (Fieldofview < MaxFieldofview)
                    {
                        Fieldofview += FieldofviewSpeed;
                    }
                }
            }
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer
                || Application.platform == RuntimePlatform.WP8Player)//安卓、苹果等手机移动平台
            {
                // Any new first touch re-enables one-finger rotation after a pinch has cleared it.
                if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    IsChange = true;
                }

                if (Input.touchCount == 1 && IsChange)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
                        // Touch drags reuse the mouse axes with a factor of 0.02.
                        x -= Input.GetAxis("Mouse X") * Fieldofview * 0.02f;
                        y += Input.GetAxis("Mouse Y") * Fieldofview * 0.02f;

                        y = ClampAngle(y, y_Min_Limit, y_Max_Limit);

                        rotation = Quaternion.Euler(y, x, 0);
                    }
                }

                if (Input.touchCount > 1)
                {
                    IsChange = false;
                    // A new pinch only records where its fingers start, so the first move is
                    // compared with them.
                    if (Input.GetTouch(1).phase == TouchPhase.Began)
                    {
                        oldPosition1 = Input.GetTouch(0).position;
                        oldPosition2 = Input.GetTouch(1).position;
                    }
                    else if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
                    {
                        Vector2 tempPosition1 = Input.GetTouch(0).position;
                        Vector2 tempPosition2 = Input.GetTouch(1).position;
                        // A growing finger spread zooms in (smaller FOV), and a shrinking one
                        // zooms out. The positions are saved after every move, so each frame is
                        // compared with the one before.
                        if (isEnlarge(oldPosition1, oldPosition2, tempPosition1, tempPosition2))
                        {
                            if (Fieldofview > MinFieldofview)
                            {
                                Fieldofview -= FieldofviewSpeed;
                            }
                        }
                        else
                        {
                            if (Fieldofview < MaxFieldofview)
                            {
                                Fieldofview += FieldofviewSpeed;
                            }
                        }
                        oldPosition1 = tempPosition1;
                        oldPosition2 = tempPosition2;
                    }
                }
            }
            
        }

    }

    void LateUpdate()
    {
        // Each frame the value moves a fixed fraction of the remaining gap, whatever that frame's
        // length. With a fixed timestep of 0.02 s, the FOV closes 60% of the gap and the rotation
        // 30%.
        this.transform.GetComponent<Camera>().fieldOfView = Mathf.Lerp(this.transform.GetComponent<Camera>().fieldOfView, Fieldofview, Time.fixedDeltaTime * LerpSpeed * 2);

        transform.rotation = Quaternion.Lerp(transform.localRotation, rotation, Time.fixedDeltaTime * LerpSpeed);
    }

    /// <summary>
    /// 判断是否是放大,是返回true，不是返回false
    /// </summary>
    /// <param name="oP1">上周的图片位置1</param>
    /// <param name="oP2">上周的图片位置2</param>
    /// <param name="nP1">这周的图片位置1</param>
    /// <param name="nP2">这周的图片位置2</param>
    /// <returns>放大默认true，缩小false</returns>
    bool isEnlarge(Vector2 oP1, Vector2 oP2, Vector2 nP1, Vector2 nP2)
    {
        //函数传入上一次触摸两點的位置与本次触摸两點的位置计算出用户的动作
        float leng1 = Mathf.Sqrt((oP1.x - oP2.x) * (oP1.x - oP2.x) + (oP1.y - oP2.y) * (oP1.y - oP2.y));
        // Straight-line distance between the two fingers, before and after the move.
        float leng2 = Mathf.Sqrt((nP1.x - nP2.x) * (nP1.x - nP2.x) + (nP1.y - nP2.y) * (nP1.y - nP2.y));
        // Equal distances count as a shrink, so they zoom out. Example: fingers 100 px apart
        // before and 120 px apart now return true.
        if (leng1 < leng2)
        {
            //放大手势
            return true;
        }
        else
        {
            //缩小手势
            return false;
        }
    }

    /// <summary>
    /// Wraps the angle by one turn at most, then clamps it. Examples: 70 with the limits here gives
    /// 60, and -400 becomes -40 and stays -40.
    /// </summary>
    static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return Mathf.Clamp(angle, min, max);
    }



}
