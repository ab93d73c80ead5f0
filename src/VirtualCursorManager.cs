/*
 * Replaces the system mouse with a pooled cursor object that either follows the mouse or is
 * steered by the right stick. Awake stores the static instance, which VirtualCursorInputModule and
 * the static ToggleCursorVisible read, and keeps it across scene loads. GetRelativeComponent must
 * run before SpawnMyCursor, as Start and OnEnterMainLevelScene do, because it supplies the parent
 * and the pool. Each LateUpdate refreshes cached sizes when the screen changes and then dispatches
 * on the input device. Stick movement also moves a follow target in world space, which can be
 * pulled toward the nearest enemy.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 虚拟光标管理类
/// 目的是改变默认的鼠标控制模式，修改成可支持手柄的模式
/// </summary>
public class VirtualCursorManager : MonoBehaviour
{
    /// <summary>
    /// FREE_MOVE and UI_MODULE share one stick branch in MoveCtrl_ByStick; FIX_RANGE aims at a
    /// distance around the player.
    /// </summary>
    public enum MOVE_TYPE{
        FREE_MOVE,
        FIX_RANGE,
        UI_MODULE
    }
    
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one every static access uses.
    /// </summary>
    public static VirtualCursorManager VCursorMngIns;

    [Tooltip("虚拟光标输入模块")]public VirtualCursorInputModule VCursorInputMd;
    [Tooltip("")]public SpawnPool UIPool;
    [Tooltip("要生成的虚拟光标pre")]public GameObject CursorPre;

    /// <summary>
    /// Null before SpawnMyCursor and after DespawnCurrentCursor; LateUpdate, ToggleCursorVisible
    /// and the input module do nothing while it is null.
    /// </summary>
    public GameObject VirtualCursorObj;

    [HideInInspector] public Vector3 CursorScreenPos;

    protected Canvas UICanvas;
    protected Camera UICamera;
    protected Transform CursorParent;
    /// <summary>
    /// Last screen size seen; LateUpdate compares it with Screen to detect a resize.
    /// </summary>
    protected int m_ScreenH;
    protected int m_ScreenW;
    protected Vector3 m_cursorFollowMousePos;
    
    protected string ConfirmButtonName_Mouse = "Fire1";
    protected string ConfirmButtonName_Controller = "Submit";
    protected string CancelButtonName_Mouse = "Fire2";
    protected string CancelButtonName_Controller = "Cancel";

    protected string CurConfirmButtonName = "Fire1";
    protected string CurCancelButtonName = "Fire2";

    /// <summary>
    /// 摇杆移动速度补正
    /// </summary>
    [Header("摇杆控制相关")]
    [SerializeField]
    [Tooltip("摇杆移动速度补正")]
    protected float m_SpdParam = 1f;
    public float SpdParam { get { return m_SpdParam; } }
    /// <summary>
    /// In FIX_RANGE, the averaged stick vector times this value is the aim offset from the player;
    /// for example, stick (1,0) with 10 puts the target 10 units right. It is also the divisor in
    /// the release pull factor.
    /// </summary>
    [Tooltip("")]
    public float FixedRange = 10;//摇杆固定速度移动的逻辑，摇杆距离圆心的长度
    public MOVE_TYPE MoveType = MOVE_TYPE.FIX_RANGE;

    [Tooltip("")]public bool ReventX;
    [Tooltip("")]public bool ReventY;
    /// <summary>
    /// Fraction of the screen size moved per second at full stick in FREE_MOVE and UI_MODULE; 0.5
    /// on a 1920-wide screen gives 960 pixels per second. The vertical value is negated.
    /// </summary>
    [Tooltip("基础移动百分比")]public float BaseMovePrecent;
    float m_baseMovePX;
    float m_baseMovePY;
    /// <summary>
    /// Last averaged stick direction with y flipped; it is kept after release, so the resting point
    /// stays on the last aim side.
    /// </summary>
    Vector3 m_lastOri = Vector3.zero;

    float _inputInHor = 0;//记录horrizontal移动
    float _inputInVer = 0; //记录vertical移动
    /// <summary>
    /// Sliding windows of at most six right-stick samples; their mean smooths the aim while the
    /// stick is pushed.
    /// </summary>
    private Queue<float> _horQue = new Queue<float>();
    private Queue<float> _verQue = new Queue<float>();


    /// <summary>
    /// 关联的虚拟光标跟随的对象
    /// 摇杆右轴控制逻辑：
    /// 1.用局部坐标控制，即将鼠标用摇杆输入来操纵。
    /// 2.只有射击时会动，一旦停止射击摇杆不再操纵相机，而是松开的时候自动转正到人物方向
    /// 3.只有相机这个物体在运动才能跑镜头，而gamemanager那边是获取相机下的一个空的坐标索引对象作为相机的目标,实现他的转镜头
    /// </summary>
    private Transform FollowTargetInJSMode = null;

    //关联的标记图
    public RectTransform Mark;

    /// <summary>
    /// Gates AutoAimEffect and the controller branch of GetCursorCurrentWorldPos.
    /// </summary>
    [Tooltip("")]
    [SerializeField]protected bool m_EffectByAutoAim;
    
    #region 重载class

    /// <summary>
    /// Recomputes the cached screen size and per-second stick speeds; runs from the screen-size
    /// event subscribed in Start and from LateUpdate on a mismatch.
    /// </summary>
    public void OnScreenScaleChange()
    {
        m_ScreenH = Screen.height;
        m_ScreenW = Screen.width;
        m_baseMovePX = m_ScreenW * BaseMovePrecent;
        m_baseMovePY = -m_ScreenH * BaseMovePrecent;
    }
    #endregion

    private void Awake()
    {
        VCursorMngIns = this;
        DontDestroyOnLoad(gameObject);

        //鼠标锁定在游戏窗口中,设置系统鼠标不可见
        Cursor.lockState = CursorLockMode.Confined;
        // Confined keeps the hidden system pointer inside the window, and MoveCtrl_ByMouse maps
        // that pointer onto the virtual cursor.
        Cursor.visible = false;
    }

    private void Start()
    {
        UpdateCurrentActionButtonName();

        // Must come first: SpawnMyCursor parents the cursor to CursorParent and spawns it from
        // UIPool, both of which are set here.
        GetRelativeComponent();
        SpawnMyCursor();

        //不清楚为什么start时执行不对，导致的vcursor没有关闭，delay去执行下。
        Invoke("DelyChangeVisInTotalStart", Time.fixedDeltaTime);

        // Cached here as in OnScreenScaleChange, so the first LateUpdate does not see a size
        // change.
        m_baseMovePX = Screen.width * BaseMovePrecent;
        m_baseMovePY = -Screen.height * BaseMovePrecent;
        m_ScreenH = Screen.height;
        m_ScreenW = Screen.width;
        TotalMMManager.TotalMMMng.OnChangedScreenSize += OnScreenScaleChange;
    }

    /// <summary>
    /// Runs once, via Invoke, after Start; in controller mode the cursor starts hidden until
    /// FIX_RANGE stick input shows it.
    /// </summary>
    protected void DelyChangeVisInTotalStart()
    {
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            ToggleCursorVisible(false);
        }
    }

    void LateUpdate()
    {
        if(VirtualCursorObj == null){
            return;
        }

        if(m_ScreenH != Screen.height || m_ScreenW != Screen.width ){
            OnScreenScaleChange();
        }

        // Only keyboard-and-mouse and controller move the cursor; any other device type leaves it
        // where it is.
        switch (InputManager.Ins.InputEquipmentType)
        {
            case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
                MoveCtrl_ByMouse();
                break;
            case InputManager.TypeOfInputEquipment.Controller:
                MoveCtrl_ByStick();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 瞄准点隐藏需要处理自动瞄准内蔟敌人的情况的
    /// </summary>
    /// <param name="toggleFlag"></param>
    public static void ToggleCursorVisible(bool toggleFlag)
    {
        // Static, so it works through the stored instance; aim data is cleared and the
        // PlayerAimPos collider follows the same flag as the cursor object.
        if (!VCursorMngIns.VirtualCursorObj)
        {
            return;
        }
        PlayerAimPos.instance?.ClearAllEnterData();
        PlayerAimPos.instance?.ToggleCollider(toggleFlag);
        VCursorMngIns.VirtualCursorObj.gameObject.SetActive(toggleFlag);
    }
    
    public void SpawnMyCursor()
    {
        // The new cursor is placed at its parent's local origin at unit scale.
        VirtualCursorObj = UIPool.Spawn(CursorPre).gameObject;
        VirtualCursorObj.transform.SetParent(CursorParent);
        VirtualCursorObj.transform.localPosition=Vector3.zero;
        VirtualCursorObj.transform.localScale= Vector3.one;
    }

    public void DespawnCurrentCursor()
    {
        if (VirtualCursorObj)
        {
            // Returns the object to the pool and nulls the field, which stops LateUpdate and the
            // input module.
            UIPool.Despawn(VirtualCursorObj.transform);
            VirtualCursorObj = null;
        }
    }

    /// <summary>
    /// Same order as Start, then shows the cursor for mouse input and hides it for controller
    /// input.
    /// </summary>
    public void OnEnterMainLevelScene()
    { 
        GetRelativeComponent();
        SpawnMyCursor();
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            ToggleCursorVisible(false);
        }
        else
        {
            ToggleCursorVisible(true);
        }
    }
    
    public void GetRelativeComponent()
    {
        // Scenes other than the title and the main level leave the cached components unchanged.
        switch (TotalMMManager.TotalMMMng.CurBaseScene)
        {
            case TotalMMManager.GameBaseScene.TitleScene:
                UICanvas = TitleInterfaceMng.TitleInfMngIns.UICanvas;
                UICamera = TitleInterfaceMng.TitleInfMngIns.UICamera;
                CursorParent = TitleInterfaceMng.TitleInfMngIns.VCursorParent;
                UIPool = TitleInterfaceMng.TitleInfMngIns.UIPool;
                break;
            case TotalMMManager.GameBaseScene.MainLevel:
                UICanvas = UIManager.UIMInstance.UICanvas;
                UICamera = UIManager.UIMInstance.UICamera;
                CursorParent = UIManager.UIMInstance.VCursorParent;
                UIPool = UIManager.UIMInstance.UIPool;
                // The follow target is filled in later by Check, since the player may not exist
                // yet.
                StartCoroutine(Check());
                break;
        }
    }

    /// <summary>
    /// 等待虚拟光标和主角都存在后获取跟随目标
    /// </summary>
    /// <returns></returns>
    protected IEnumerator Check()
    {
        // Polls once per frame and stops after assigning the player's FollowPos as
        // FollowTargetInJSMode, the transform that the stick modes move.
        while (true)
        {
            if (VirtualCursorObj && MainLevelScene.PlayerSc)
            {
                FollowTargetInJSMode = MainLevelScene.PlayerSc.FollowPos;
                yield break;
            }

            yield return null;
        }

    }
    
    void MoveCtrl_ByMouse()
    {
        // Shifts the mouse to a centre origin, then scales pixels to canvas units. Example: mouse
        // (1440,810) on a 1920x1080 screen gives (480,270), and a 1280x720 canvas rect gives local
        // (320,180). Half sizes use integer division.
        var cursorPos = Input.mousePosition + new Vector3(-m_ScreenW / 2, -m_ScreenH / 2, 0);
        float height = this.UICanvas.GetComponent<RectTransform>().rect.height;
        float width = this.UICanvas.GetComponent<RectTransform>().rect.width;
        cursorPos = new Vector3(cursorPos.x / m_ScreenW * width, cursorPos.y / m_ScreenH * height, 0);
        VirtualCursorObj.transform.localPosition = cursorPos;
    }
    
    /// <summary>
    /// 摇杆模式下的，鼠标位置设置逻辑，
    /// 设置虚拟鼠标的局部坐标，显示区域和屏幕是一致的
    /// </summary>
    /// <returns></returns>
    void MoveCtrl_ByStick()
    {
        //场景没初始化的不展开移动检测，主场景加载完成之前操作鼠标，此时还妹有动作对象，需要如此处理
        if(!MainLevelScene.Instance || MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Generating
                                    || MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Initialization){
            // Before the level is ready there is no player or follow target to aim from.
            return;
        }
        
        Vector3 cursorPos;
        var moveType = MoveType;
        switch (moveType)
        {
            case MOVE_TYPE.FREE_MOVE:
            case MOVE_TYPE.UI_MODULE:
                // Stick deflection becomes a per-frame pixel offset; without a follow target this
                // branch moves nothing.
                float stickPull_H = InputManager.GetAxis("HorizontalR");
                float stickPull_V = InputManager.GetAxis("VerticalR");
                cursorPos = new Vector3(m_baseMovePX * stickPull_H * Time.unscaledDeltaTime,
                    m_baseMovePY * stickPull_V * Time.unscaledDeltaTime, 0);

                //摇杆关联角色保持方向瞄准
                if (FollowTargetInJSMode)
                {
                    if(!MainLevelScene.PlayerSc){
                        return;
                    }
                    // The follow target's screen position relative to the centre, plus this
                    // frame's offset, is clamped to half the screen on each axis. Example: at
                    // 1920x1080, target x 900 plus offset 100 gives 1000, which is clamped to 960.
                    var pos = Camera.main.WorldToScreenPoint(FollowTargetInJSMode.transform.position) -
                              new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);
                    pos = new Vector3(pos.x, pos.y,0);
                    pos += cursorPos;
                    cursorPos = Vector3.zero; 
                    if (pos.x > Screen.width * 0.5f)
                    {
                        cursorPos = new Vector3(Screen.width * 0.5f, 0, 0);
                    }
                    else if (pos.x < -Screen.width * 0.5f)
                    {
                        cursorPos = new Vector3(-Screen.width * 0.5f, 0, 0);
                    }
                    else
                    {
                        cursorPos = new Vector3(pos.x, 0, 0);
                    }
                    if (pos.y > Screen.height * 0.5f)
                    {
                        cursorPos = new Vector3(cursorPos.x, Screen.height * 0.5f, 0);
                    }
                    else if (pos.y < -Screen.height * 0.5f)
                    {
                        cursorPos = new Vector3(cursorPos.x, -Screen.height * 0.5f, 0);
                    }
                    else
                    {
                        cursorPos = new Vector3(cursorPos.x, pos.y, 0);
                    }

                    // Rescales centred pixels to a 1920x1080 local space; for example, x 320 on a
                    // 1280-wide screen becomes 480.
                    pos = new Vector3(cursorPos.x / Screen.width * 1920f, cursorPos.y /
                                                                                                Screen.height *
                                                                                                1080f, 0);
                    VirtualCursorObj.transform.localPosition = pos;

                    // With the stick idle only the cursor is refreshed, and the world target stays
                    // put.
                    if(stickPull_H == 0 && stickPull_V == 0)
                    {
                        return;
                    }

                    FollowTargetInJSMode.position = Camera.main.ScreenToWorldPoint(cursorPos);
                    // Adds half the screen back to get pixel coordinates and passes -20 as the z
                    // depth; z is then dropped, so the target stays on z 0.
                    Vector3 result = Camera.main.ScreenToWorldPoint(
                        cursorPos + new Vector3(0, 0, -20) + new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
                    FollowTargetInJSMode.position = new Vector3(result.x, result.y, 0);
                }

                break;
            
            case MOVE_TYPE.FIX_RANGE:
                #region 固定速度逻辑，
                #region 优化遥感镜头摇晃的问题
                // Keeps each window to six samples before the newest is added.
                if(_horQue.Count != 0 && _horQue.Count >= 6){
                    _horQue.Dequeue();
                }
                _inputInHor = InputManager.GetAxis("HorizontalR");
                _horQue.Enqueue(_inputInHor);
                if(_verQue.Count != 0 && _verQue.Count >= 6){
                    _verQue.Dequeue();
                }
                _inputInVer = InputManager.GetAxis("VerticalR");
                _verQue.Enqueue(_inputInVer);
                
                #endregion
                // The dead zone tests the newest raw samples, not the averages.
                if (Mathf.Abs(_inputInVer) <= .01f && Mathf.Abs(_inputInHor) <= .01f)
                {
                    if (!VirtualCursorObj.activeInHierarchy)
                    {
                        return;
                    }
                    //停下的瞬间附着于角色
                    cursorPos = m_lastOri.normalized * 0.5f + MainLevelScene.PlayerSc.transform.position;
                    // On release, the rest point is 0.5 units from the player along the last aim
                    // direction; the follow target is compared with it on z 0.
                    Vector3 cpos = new Vector3(FollowTargetInJSMode.transform.position.x,
                        FollowTargetInJSMode.transform.position.y, 0);
                    float dis = Vector3.Distance(cursorPos, cpos);
                    
                    //瞬间
                    
                    if ( dis< .5f)
                    {
                        // Within 0.5 units the target snaps to the rest point, and the cursor
                        // hides until the stick moves again.
                        FollowTargetInJSMode.position = m_lastOri.normalized * 0.5f +
                                                        MainLevelScene.PlayerSc.transform.position;
                        cursorPos = Camera.main.WorldToScreenPoint(
                                        FollowTargetInJSMode.transform.position) -
                                    new Vector3(Screen.width * 0.5F, Screen.height * 0.5f,
                                        0);
                        cursorPos = new Vector3(cursorPos.x, cursorPos.y, 0);
                        VirtualCursorObj.transform.localPosition = cursorPos;
                        ToggleCursorVisible(false);
                    }
                    else
                    {
                        //重新追踪屏幕中的效果
                       // 线性插值v3的问题，3个分量都做了插值，只要设置z成0了，放大倍率就直接改了，这里应该拿x，y做参数进行插值后再赋值
                       cursorPos = Vector3.Lerp(cpos,cursorPos,.3f);
                       // A non-zero z comes from the player's z. The pull factor then becomes
                       // (FixedRange - dis) / FixedRange, so 10 and 4 give 0.6. Vector2.Lerp
                       // clamps that factor to 0..1 and leaves z at 0.
                       if (cursorPos.z != 0)
                       {
                           dis = FixedRange - dis;
                           dis /= FixedRange;
                           cursorPos = Vector2.Lerp(cpos, cursorPos, dis);
                       }
                       

                        // Each released frame moves the target toward the rest point and places
                        // the cursor at the target's centred pixel offset.
                        FollowTargetInJSMode.position = cursorPos;
                        cursorPos = Camera.main.WorldToScreenPoint(
                                        FollowTargetInJSMode.transform.position) -
                                    new Vector3(Screen.width * 0.5F, Screen.height * 0.5f,
                                        0);
                        cursorPos = new Vector3(cursorPos.x, cursorPos.y, 0);
                        VirtualCursorObj.transform.localPosition = cursorPos;
                    }
                }
                else
                {
                    ToggleCursorVisible(true);
                    float resultHor = 0f;
                    float resultVer = 0f;
                    foreach (var v in _horQue)
                    {
                        resultHor += v;
                    }
                    // Means over the windows; once they are full, a one-frame spike counts for a
                    // sixth of its size.
                    _inputInHor = resultHor / _horQue.Count;
                    foreach (var v in _verQue)
                    {
                        resultVer += v;
                    }
                    _inputInVer = resultVer / _verQue.Count;
                    m_lastOri = new Vector3(_inputInHor, -_inputInVer, 0);

                    // The aim point is FixedRange units from the player along the averaged
                    // direction; for example, (0.5,0) with 10 gives 5 units right.
                    cursorPos = m_lastOri * FixedRange + MainLevelScene.PlayerSc.transform.position;
                    Vector3 lastPos = new Vector3(FollowTargetInJSMode.position.x,
                        FollowTargetInJSMode.position.y, 0);
                    //现实的移动范围更小一些，三个属性中有一个值为0 就直接设置
                    
                    //运动距离小于x就直接吸附
                    if (Vector3.Distance(cursorPos, MainLevelScene.PlayerSc.transform.position) < .5f)
                    {
                        // When the aim point lands within 0.5 units of the player, it is pushed
                        // out to 0.5 units along the direction; for example, (0.03,0) with 10
                        // gives 0.3, raised to 0.5.
                        cursorPos = m_lastOri.normalized * 0.5f + MainLevelScene.PlayerSc.transform.position;
                        FollowTargetInJSMode.position = cursorPos;
                        //遥感模式下进行瞄准球的附近位置的敌人检测
                        cursorPos = AutoAimEffect(cursorPos,true);
                        
                        cursorPos = Camera.main.WorldToScreenPoint(cursorPos) -
                                    new Vector3(Screen.width * 0.5F, Screen.height * 0.5f, 0);
                        cursorPos = new Vector3(cursorPos.x, cursorPos.y, 0);
                        cursorPos=new Vector3(cursorPos.x/Screen.width*1920f,cursorPos.y/Screen.height*1080f,0);
                        VirtualCursorObj.transform.localPosition = cursorPos;
                    }
                    else if (Vector3.Distance(cursorPos, lastPos) < 1f)
                    {
                        // Aim points within 1 unit of the current target are taken directly.
                        FollowTargetInJSMode.position = cursorPos;
                        //遥感模式下进行瞄准球的附近位置的敌人检测
                        cursorPos = AutoAimEffect(cursorPos,true);
                        cursorPos = Camera.main.WorldToScreenPoint(cursorPos) -
                                    new Vector3(Screen.width * 0.5F, Screen.height * 0.5f, 0);
                        cursorPos = new Vector3(cursorPos.x, cursorPos.y, 0);
                        cursorPos=new Vector3(cursorPos.x/Screen.width*1920f,cursorPos.y/Screen.height*1080f,0);
                        VirtualCursorObj.transform.localPosition = cursorPos;
                    }
                    else
                    {
                        // Farther jumps move 30% of the way per frame; when z is non-zero, the 2D
                        // lerp aims at 2.5 direction units instead of FixedRange.
                        cursorPos = Vector3.Lerp(lastPos, cursorPos, 0.3f);
                        if (cursorPos.z != 0)
                        {
                            cursorPos = Vector2.Lerp(lastPos,
                                m_lastOri * 2.5f + MainLevelScene.PlayerSc.transform.position,
                                0.3f);
                        }

                        FollowTargetInJSMode.position = cursorPos;
                        //遥感模式下进行瞄准球的附近位置的敌人检测
                        cursorPos = AutoAimEffect(cursorPos,true);
                        cursorPos =Camera.main.WorldToScreenPoint(cursorPos) -
                                   new Vector3(Screen.width * 0.5F, Screen.height * 0.5f, 0);
                       cursorPos = new Vector3(cursorPos.x, cursorPos.y, 0);
                       cursorPos=new Vector3(cursorPos.x/Screen.width*1920f,cursorPos.y/Screen.height*1080f,0);
                       VirtualCursorObj.transform.localPosition = cursorPos;
                    }
                }

                #endregion

                break;
        }
    }

    /// <summary>
    /// 可能被替换成战斗检测类的查找最近敌人的功能中
    /// </summary>
    /// <param name="center"></param>
    /// <param name="activeRayCheckIfFindNone"></param>
    /// <returns></returns>
    protected Vector3 AutoAimEffect(Vector3 center, bool activeRayCheckIfFindNone)
    {
        // When disabled, the input point passes through unchanged.
        if(!m_EffectByAutoAim)
        {
            return center;
        }
            // Null when there is no aim instance or it finds no enemy.
            var enemyPos = PlayerAimPos.instance?.FindNearestEnemy(center, activeRayCheckIfFindNone)?.transform.position;
            Vector3 curUICursorWorldPos = InviCurosorPosToWorld();

            if( enemyPos != null )
            {
                // A found enemy pulls the result 15% of the way from the current cursor world
                // point toward the enemy, and center is not used. Otherwise the result is halfway
                // between center and the cursor.
                curUICursorWorldPos = Vector3.Lerp(enemyPos.Value, curUICursorWorldPos, 0.85f);
            }
            else
            {
                curUICursorWorldPos = Vector3.Lerp(center, curUICursorWorldPos , 0.5f);
            }

            return curUICursorWorldPos;
    }

    /// <summary>
    /// 暂时。外部还没进行模式统一的时候 只响应于控制模式，可能切到鼠标模式应该处理些更新啥的
    /// </summary>
    protected Vector3 InviCurosorPosToWorld()
    {
        // Inverts the 1920x1080 local scaling and restores a bottom-left origin. Example on
        // 1280x720: local (480,270) becomes pixels (320,180), then (960,540).
        Vector3 cursorPos = VirtualCursorObj.transform.localPosition;
        cursorPos = new Vector3(cursorPos.x * Screen.width / 1920f,
            cursorPos.y * Screen.height / 1080f, 0) +
                    new Vector3(Screen.width * 0.5F,
                        Screen.height * 0.5f, 0);
        Vector3 result = Camera.main.ScreenToWorldPoint(cursorPos);

        return new Vector3(result.x, result.y, 0);
    }

    /// <summary>
    /// 当前处于UI的游戏状态中时使用的，主要针对UI组合的用途中方便鼠标的移动
    /// </summary>
    public void EnterUIModule()
    {
        // Not nestable: a second call before LeaveUIModule saves UI_MODULE itself as the type to
        // restore.
        _lastMoveType = MoveType;
        MoveType = VirtualCursorManager.MOVE_TYPE.UI_MODULE;
    }
    private MOVE_TYPE _lastMoveType;
    /// <summary>
    /// 退出UI模块
    /// </summary>
    public void LeaveUIModule()
    {
        MoveType = _lastMoveType;
    }
    /// <summary>
    /// 设置虚拟鼠标的位置 
    /// </summary>
    private void SetCursorAt(Vector3 pos)
    {
        Vector3 cursorPos = Vector3.zero;
        VirtualCursorObj.transform.localPosition = cursorPos;
    }

    /// <summary>
    /// 返回当前虚拟光标屏幕的坐标
    /// </summary>
    public Vector3 GetCurrentCursorScreenPos()
    {
        // Returns zero when no cursor exists, and the input module then raycasts from that point.
        if (VirtualCursorObj == null)
        {
            return Vector3.zero;
        }
        
        // Projects the cursor's world position through UICamera and caches the result in
        // CursorScreenPos.
        CursorScreenPos = UICamera.WorldToScreenPoint(VirtualCursorObj.transform.position);
        return CursorScreenPos;
    }

    /// <summary>
    /// 返回当前虚拟光标在世界坐标下的世界坐标
    /// </summary>
    /// <returns></returns>
    public Vector3 GetCursorCurrentWorldPos()
    {
        if (VirtualCursorObj == null)
        {
            return Vector3.zero;
        }

        Vector3 worldPos;
        // Each device maps the cursor to the world in its own way; z is cleared at the end in
        // every case.
        switch (InputManager.Ins.InputEquipmentType)
        {
            case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
                Rect canvasRect = UICanvas.GetComponent<RectTransform>().rect;
                Vector3 localPos = VirtualCursorObj.transform.localPosition;
                // Reverses MoveCtrl_ByMouse: canvas units go back to pixels, half the screen is
                // added back, and the local z is passed as depth.
                worldPos = Camera.main.ScreenToWorldPoint(new Vector3(localPos.x / canvasRect.width * m_ScreenW,
                                                               localPos.y / canvasRect.height * m_ScreenH, localPos.z) -
                                                           new Vector3(-m_ScreenW / 2, -m_ScreenH / 2, 0));
                break;
            case InputManager.TypeOfInputEquipment.Controller:
                // Without auto-aim, the controller world point is the player's FollowPos directly.
                if (!m_EffectByAutoAim)
                {
                    worldPos = MainLevelScene.PlayerSc.FollowPos.position;
                }
                else
                {
                    // The local position is offset by half the screen and used as pixel
                    // coordinates.
                    worldPos = Camera.main.ScreenToWorldPoint(VirtualCursorObj.transform.localPosition -
                                                              new Vector3(-m_ScreenW / 2, -m_ScreenH / 2, 0));
                }
                break;
            default:
                worldPos = Camera.main.ScreenToWorldPoint(VirtualCursorObj.transform.localPosition -
                                  new Vector3(-m_ScreenW / 2, -m_ScreenH / 2, 0));
                break;
        }

        worldPos = new Vector3(worldPos.x, worldPos.y, 0);
        return worldPos;
    }

    public void UpdateCurrentActionButtonName()
    {
        // Only the mouse names are assigned here, whatever the device.
        CurConfirmButtonName = this.ConfirmButtonName_Mouse;
        CurCancelButtonName = this.CancelButtonName_Mouse;
    }
}
