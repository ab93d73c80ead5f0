/*
 * Drives a 2D orthographic camera rig once per physics step. A root transform tracks the follow
 * target, an anchor is offset toward the mouse or virtual cursor, and the camera eases toward that
 * anchor. Other objects pause following or anchor movement by adding themselves to ban lists, and
 * CanFollowPlayer and CanAnchorMove are true only while those lists are empty. In fixed-range
 * controller mode, a coroutine first tweens the camera onto the player; after that, CameraFollow
 * snaps the camera to the player each step. The class also drives CameraShake with distance
 * falloff, changes orthographic size, projects off-screen positions onto the UI canvas border, and
 * shows or fades a full-screen curtain sprite.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Thinksquirrel.CShake;
using IEnumerator = System.Collections.IEnumerator;
using DG.Tweening;
using Pixeye.Unity;

public class CameraController : MonoBehaviour {
 
    //Control
    public List<GameObject> BanCamFollowGoList = new List<GameObject> (); 
    /// <summary>
    /// Recomputed from BanCamFollowGoList by ToggleCamFollow, so a value set here directly is
    /// overwritten on the next toggle. The list holds one entry per disabling call, and the same
    /// object may appear more than once.
    /// </summary>
    public bool CanFollowPlayer = true; 
    /// <summary>
    /// Works like BanCamFollowGoList but gates the anchor updates in MoveWithMouse. CanAnchorMove
    /// below is true only while this list is empty.
    /// </summary>
    [HideInInspector]
    public List<GameObject> BanAnchorMoveGoList = new List<GameObject> ();
    [HideInInspector]
    public bool CanAnchorMove = true;

    //Anchor
    [HideInInspector]
    public Vector3 PosOffsetParam = Vector3.zero;
    /// <summary>
    /// Smooth time for the camera chasing the anchor's world position. PosOffsetParam, declared
    /// above, is added to FollowTarget's position whenever CameraFollow places RootTrans.
    /// </summary>
    public float RootFollowTime = 0.3f;
    /// <summary>
    /// SmoothDamp's running speed, carried from one FixedUpdate to the next and shared by both
    /// smoothing branches in CameraFollow.
    /// </summary>
    private Vector3 velocity = Vector3.zero;

    [Tooltip("Camera")]
    public Camera MainCam;
    [Tooltip("摄像机组根节点")]
    public Transform RootTrans;
    protected Transform m_FollowTarget;
    [HideInInspector]
    public Transform FollowTarget;
    /// <summary>
    /// Screen metrics in pixels, refreshed by UpdateScreenSizeData. MoveWithMouse and
    /// CheckWorldPosIfInCamera read these cached values rather than Screen.
    /// </summary>
    protected float ScreenW;
    protected float ScreenH;
    protected float m_HalfScreenW;
    protected float m_HalfScreenH;
    protected Vector3 ScreenCenternPos;
    /// <summary>
    /// World-space height and width visible to MainCam, derived from its orthographic size and the
    /// aspect ratio.
    /// </summary>
    protected float m_unitOfW;
    protected float m_unitOfH;
    /// <summary>
    /// Map_W and Map_H give the size in pixels of a rectangle centred on the screen, MapRate of the
    /// screen on each axis. m_deltaW and m_deltaH are its left and bottom margins.
    /// </summary>
    protected float Map_W;
    protected float Map_H;
    protected float Map_X;
    protected float Map_Y;
    protected float m_deltaW;
    protected float m_deltaH;
    /// <summary>
    /// Used twice: to shrink the screen into the centred rectangle, and to scale the anchor's
    /// largest offset.
    /// </summary>
    protected float MapRate = 0.3f;
    protected Vector3 MapPScreenPos;

    public bool CanLookAtPlayer = true;

    [Tooltip("跟随鼠标的锚点")]
    public Transform FollowMouseAnchor;


    /// <summary>
    /// Set by OnEnterRoom and set to null by OnExitRoom.
    /// </summary>
    [HideInInspector]
    public DungeonRoom CurRelativeRoom;
    protected float PerRoomCellW;
    protected float PerRoomCellH;

    [Tooltip("CameraShake")]
    public CameraShake CamShake;
    [Tooltip("")]
    public bool UseFixedResolution;
    /// <summary>
    /// True while a TweenShake is running. Further TweenShake calls are dropped until the shake
    /// completes.
    /// </summary>
    protected bool IsShaking = false;
    /// <summary>
    /// The return-to-root tween started when a TweenShake finishes. It is paused when a new shake
    /// begins.
    /// </summary>
    protected Tweener FixLocPosTw;
    /// <summary>
    /// Default orthographic size, restored by RecoverOrthoCamSize and RecoverCamOrthoSize.
    /// </summary>
    private float m_OriCamSize = 8.4375f;

    private float shakeRange;
    private float shakeRate;
    private Vector3 m_shakeDirection;
    private Coroutine m_workingShake;
    /// <summary>
    /// Kept so that a new size tween can kill the running one first.
    /// </summary>
    private Tweener CamOrthoSizeTw;

    [Foldout("场景效果相关", true)]
    [Tooltip("环境黑幕")]
    public SpriteRenderer EnvironmentCurtain;
    [SerializeField]
    protected Color EnviCurtainColor_PlayerDeath_ChinaVer = new Color32(255, 255, 255, 122);
    [Tooltip("")]
    public Color EnviCurtainColor_GeneralCover;
    [Tooltip("")]
    public Color EnviCurtainColor_PlayerDeath;
    /// <summary>
    /// The curtain is given this sorting order each time it is opened.
    /// </summary>
    [Foldout("场景效果相关", false)]
    [Tooltip("")]
    public int EnviCurtainTopRenderSort = 600;
    /// <summary>
    /// The current curtain fade. Every open and every fade-close kills it first, so two fades never
    /// drive the alpha at once.
    /// </summary>
    protected Tweener BlackCurtainTw;

    private void Awake() 
    {
        // The curtain starts hidden and tinted EnviCurtainColor_GeneralCover.
        CloseEnviCurtain();
    }

    void Start () {
        UpdateScreenSizeData();
        // The cached metrics are recomputed each time the resolution-change event fires. The call
        // above covers the starting resolution.
        TotalMMManager.TotalMMMng.OnChangedScreenSize += UpdateScreenSizeData;
    }

    /// <summary>
    /// Example at 1920x1080 with orthographic size 8.4375: Map_W = 576, Map_H = 324, m_deltaW =
    /// 672, m_deltaH = 378, m_unitOfH = 16.875 and m_unitOfW = 30 world units.
    /// </summary>
    private void UpdateScreenSizeData()
    {
        ScreenW = Screen.width;
        ScreenH = Screen.height;
        m_HalfScreenW = ScreenW * 0.5f;
        m_HalfScreenH = ScreenH * 0.5f;
        ScreenCenternPos = new Vector3(m_HalfScreenW, m_HalfScreenH, 0);
        Map_W = ScreenW * MapRate;
        Map_H = ScreenH * MapRate;
        m_deltaW = m_HalfScreenW - 0.5f * Map_W;
        m_deltaH = m_HalfScreenH - 0.5f * Map_H;
        // Read from MainCam at this moment. Later size changes made by ChangeOrthoCamSize or the
        // size tweens are not reflected here until the next refresh.
        m_unitOfH = MainCam.orthographicSize * 2;
        m_unitOfW = ScreenW / ScreenH * m_unitOfH;
    }
    
    public void InitCamera()
    {
        CloseEnviCurtain();
    }

    #region Follow
    

    public void OnEnterRoom(DungeonRoom room)
    {
        CurRelativeRoom = room;
    }

    public void OnExitRoom(DungeonRoom room)
    {
        // Clears the room whatever room is passed in.
        CurRelativeRoom = null;
    }

    void FixedUpdate()
    {
        // Order matters. The anchor is placed first so CameraFollow eases toward this step's
        // anchor, and the player's aim is refreshed only after the camera has moved.
        MoveWithMouse();
        CameraFollow();
        if (MainLevelScene.PlayerSc)
        {
            MainLevelScene.PlayerSc.ReupdateAimPos();
        }
    }

    void LateUpdate()
    {
    }

    //跟谁,移动到相对于Player的原点位置
    public void AssignFollowTarget(Transform target)
    {
        // The root jumps onto the target at once and the anchor is recentred. The target must be
        // non-null, since its position is read immediately.
        FollowTarget = target;
        RootTrans.position = FollowTarget.position;

        FollowMouseAnchor.localPosition = Vector3.zero;
    }


    /// <summary>
    /// Shakes this transform through DOTween, separately from CamShake.
    /// </summary>
    public void TweenShake(float shakeTime, Vector3 shakeVec, float range, int rate)
    {
        if (IsShaking)
        {
            return;
        }
        IsShaking = true;
        // The return tween is paused so it does not pull against the new shake.
        if (FixLocPosTw != null)
        {
            FixLocPosTw.Pause();
        }
        Vector3 realShakeVec = shakeVec * range;

        // Vibrato is clamped to the range 10 to 180. For example, 5 becomes 10 and 300 becomes
        // 180.
        if (rate < 10) {
            rate = 10;
        }else if (rate > 180) {
            rate = 180;
        }
        // Randomness is 90 degrees. When the shake completes, this transform tweens over 0.3 s to
        // RootTrans's position at that moment.
        transform.DOShakePosition(shakeTime, realShakeVec, rate, 90).OnComplete(()=> {
            IsShaking = false;
            FixLocPosTw = transform.DOMove(RootTrans.position, 0.3f);
        }); 
    }

    /// <summary>
    /// Cancels any running CamShake shake, then starts a new one with a fixed decay of 0.1. A zero
    /// speed, distance or count makes the call do nothing.
    /// </summary>
    public void DoCameraShake(Vector3 RangeVec, float speed,float distance, int number)
    {
        if (!TotalMMManager.TotalMMMng.AbleCameraShake) {
            return;
        }
        if (CamShake == null) {
            return;
        }
        if (speed == 0 || distance == 0 || number == 0) {
            return;
        }
        CamShake.CancelShake();
        CamShake.shakeAmount = RangeVec;
        CamShake.speed = speed;
        CamShake.distance = distance;
        CamShake.numberOfShakes = number;
        CamShake.decay = 0.1f;
        CamShake.Shake();
    }
    
    /// <summary>
    /// Uses the default distance falloff factor of 0.5.
    /// </summary>
    public void DoCameraShake(Vector3 RangeVec, float speed, float distance, int number, Vector3 sourcePos) {
        if (!TotalMMManager.TotalMMMng.AbleCameraShake) {
            return;
        }
        DoCameraShake(RangeVec, speed, distance, number, sourcePos, 0.5f);
    }

    public void DoCameraShake(Vector3 RangeVec, float speed, float distance, int number,Vector3 sourcePos,float distanceDecay){
        if (!TotalMMManager.TotalMMMng.AbleCameraShake){
            return;
        }
        if (CamShake == null){
            return;
        }
        if (speed == 0 || distance == 0 || number == 0)
        {
            return;
        }
        // Vector2.Distance ignores z. The factor is 1/(d*k+1): a source 4 units away with k = 0.5
        // gives 1/3, so the shake distance becomes a third. At d = 0 the distance is unchanged.
        float myDistance =  Vector2.Distance(sourcePos, transform.position);
        float decrese = 1 / (myDistance * distanceDecay + 1);
        // Passes through the decay overload with decay 0.1. Unlike the four-argument overload,
        // that path starts the shake without cancelling the current one first.
        DoCameraShake(RangeVec, speed, distance *decrese, number,0.1f);
    }

    /// <summary>
    /// Also rejects a decay of zero. It overwrites the CamShake settings and calls Shake without
    /// cancelling the current shake.
    /// </summary>
    public void DoCameraShake(Vector3 RangeVec, float speed, float distance, int number, float decay)
    {
        if (!TotalMMManager.TotalMMMng.AbleCameraShake)
        {
            return;
        }
        if (CamShake == null)
        {
            return;
        }
        if (speed == 0 || distance == 0 || number == 0 || decay == 0)
        {
            return;
        }
        CamShake.shakeAmount = RangeVec;
        CamShake.speed = speed;
        CamShake.distance = distance;
        CamShake.numberOfShakes = number;
        CamShake.decay = decay;
        CamShake.Shake();
    }

    /// <summary>
    /// Uses the default distance falloff factor of 0.5 and keeps the caller's decay.
    /// </summary>
    public void DoCameraShake(Vector3 RangeVec, float speed, float distance, int number, float decay, Vector3 sourcePos)
    {
        if (!TotalMMManager.TotalMMMng.AbleCameraShake)
        {
            return;
        }
        DoCameraShake(RangeVec, speed, distance, number, decay, sourcePos, 0.5f);
    }

    public void DoCameraShake(Vector3 RangeVec, float speed, float distance, int number, float decay, Vector3 sourcePos,float distanceDecay)
    {
        if (!TotalMMManager.TotalMMMng.AbleCameraShake){
            return;
        }
        if (CamShake == null){
            return;
        }
        if (speed == 0 || distance == 0 || number == 0){
            return;
        }
        // Same falloff as the other source-position overload, but the caller's decay is passed on.
        float myDistance = Vector2.Distance(sourcePos, transform.position);
        float decrese = 1 / (myDistance * distanceDecay + 1);
        DoCameraShake(RangeVec, speed, distance * decrese, number, decay);
    }

    /// <summary>
    /// CamShake must be assigned, because this call does not check it.
    /// </summary>
    public void CancleShake()
    {
        CamShake.CancelShake();
    }

    /// <summary>
    /// FIX_RANGE recentres the anchor and holds back CameraFollow's snapping through AbleToMove
    /// until CheckPlayerPos has brought the camera onto the player. FREE_MOVE and UI_MODULE jump
    /// the camera to the player if the game is ongoing and the player can see, then stop any
    /// pending check.
    /// </summary>
    public void ChangeFollowType(VirtualCursorManager.MOVE_TYPE moveType) {
        switch (moveType) { 
            case VirtualCursorManager.MOVE_TYPE.FIX_RANGE:
                MainLevelScene.Instance.MainCamControl.FollowMouseAnchor.localPosition = Vector3.zero;
                AbleToMove = false;
                StartCheck();
                break;
            case VirtualCursorManager.MOVE_TYPE.FREE_MOVE:
            case VirtualCursorManager.MOVE_TYPE.UI_MODULE:
                if (MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Ongoing) {
                    if (MainLevelScene.PlayerSc.AbleToSee) {
                        MainLevelScene.Instance.MainCamControl.ResetCamPos(MainLevelScene.Instance.PlayerObj.transform.position);
                    }
                }
                // EndCheck leaves AbleToMove as it is. Only CheckPlayerPos reaching the player
                // sets it back to true.
                EndCheck();
                break;
        }
    }
    /// <summary>
    /// In fixed-range controller mode, allows CameraFollow to place the camera directly on the
    /// player each step.
    /// </summary>
    public bool AbleToMove;
    /// <summary>
    /// Handle of the running CheckPlayerPos, or null when none is running.
    /// </summary>
    public Coroutine m_Check;
    Tween twAnim;
    /// <summary>
    /// Stops any running check before starting a new one, so checks never stack.
    /// </summary>
    public void StartCheck() {
        if (m_Check != null) {
            StopCoroutine(m_Check);
        }
        m_Check = StartCoroutine(CheckPlayerPos());
    }
    public void EndCheck() {
        if (m_Check != null) {
            StopCoroutine(m_Check);
            m_Check = null;
        }
    }
    /// <summary>
    /// Each frame, and only while a controller is in use, the game is ongoing and following is
    /// allowed, this kills the previous tween and starts a new one toward the player's x and y,
    /// keeping the camera's z. It ends once the camera is within 0.1 units of the player in x and
    /// y.
    /// </summary>
    public IEnumerator CheckPlayerPos() {
        float arriveTime = 0.5f;
        while (true) {
            yield return null;
            if (InputManager.Ins.InputEquipmentType != InputManager.TypeOfInputEquipment.Controller) {
                continue;
            }
            if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing) {
                continue;
            }
            if (!MainLevelScene.Instance.MainCamControl.CanFollowPlayer) {
                continue;
            }
            if (Vector2.Distance(MainLevelScene.Instance.MainCamControl.transform.position, MainLevelScene.PlayerSc.transform.position) <= 0.1f) {
                break;
            }
            if (twAnim != null) {
                twAnim.Kill(false);
            }
            Vector3 targetPos = new Vector3(MainLevelScene.PlayerSc.transform.position.x, MainLevelScene.PlayerSc.transform.position.y, MainLevelScene.Instance.MainCamControl.transform.position.z);
            twAnim = MainLevelScene.Instance.MainCamControl.transform.DOMove(targetPos, arriveTime, false);
            // Each retarget gets a shorter duration. Starting at 0.5 s and running at 60 fps,
            // arriveTime drops about 0.0167 per qualifying frame and reaches the floor of 0 after
            // about 30 frames, so the camera closes in faster the longer the chase lasts.
            arriveTime -= Time.deltaTime;
            arriveTime = arriveTime >= 0 ? arriveTime : 0;
        }
        AbleToMove = true;
        m_Check = null;
    }

    /// <summary>
    /// Returns early when following is banned, there is no target, or the level is still
    /// initializing or generating.
    /// </summary>
    public void CameraFollow()
    {
        if (!CanFollowPlayer)
        {
            return;
        }
        if (!FollowTarget)
        {
            return;
        }
        if (MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Initialization 
            || MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Generating)
        {
            return;
        }
        // With a controller: UI_MODULE leaves the camera still; FIX_RANGE places it on the player
        // once AbleToMove is set; FREE_MOVE behaves like keyboard and mouse. Any other input type
        // moves nothing.
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller) {
            switch (VirtualCursorManager.VCursorMngIns.MoveType) {
                case VirtualCursorManager.MOVE_TYPE.UI_MODULE: return;
                case VirtualCursorManager.MOVE_TYPE.FIX_RANGE:
                    if (AbleToMove) {
                        Vector3 targetPos1 = new Vector3(MainLevelScene.Instance.PlayerObj.transform.position.x, MainLevelScene.Instance.PlayerObj.transform.position.y, MainLevelScene.Instance.MainCamControl.transform.position.z);
                        MainLevelScene.Instance.MainCamControl.transform.position = targetPos1;
                    }
                    break;
                case VirtualCursorManager.MOVE_TYPE.FREE_MOVE:
                    // RootTrans follows the target exactly. Only the camera itself is smoothed,
                    // and it moves toward the anchor's world position.
                    RootTrans.position = FollowTarget.position + PosOffsetParam;
                    transform.position = Vector3.SmoothDamp(transform.position, FollowMouseAnchor.position, ref velocity, RootFollowTime);
                    break;
            }
        }
        else if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.KeyboardAndMouse) {
            RootTrans.position = FollowTarget.position + PosOffsetParam;
            transform.position = Vector3.SmoothDamp(transform.position, FollowMouseAnchor.position, ref velocity, RootFollowTime);
        }
    }
    /// <summary>
    /// Skipped while following or anchor movement is banned, during initialization or generation,
    /// or while any UI module is open. In those cases the anchor keeps its last offset.
    /// </summary>
    protected void MoveWithMouse()
    {
        if (!CanFollowPlayer || !CanAnchorMove)
        {
            return;
        }
        if (MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Initialization
            || MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Generating)
        {
            return;
        }
        if (UIManager.UIMInstance.CurUITotalModule != UIManager.TotalModuleOfUI.Null)
        {
            return;
        }
        switch (InputManager.Ins.InputEquipmentType)
        {
            case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
                // The mouse position is normalized to 0–1 and clamped to 0.02–0.98, so the offset
                // peaks at 0.96 of the maximum.
                float mousePosX = Input.mousePosition.x / ScreenW;
                float mousePosY = Input.mousePosition.y / ScreenH;

                if (mousePosX > 0.98f)
                {
                    mousePosX = 0.98f;
                }
                if (mousePosX < 0.02f)
                {
                    mousePosX = 0.02f;
                }

                if (mousePosY > 0.98f)
                {
                    mousePosY = 0.98f;
                }
                if (mousePosY < 0.02f)
                {
                    mousePosY = 0.02f;
                }

                // The round trip through the centred rectangle reduces to offset = (2p − 1) × half
                // view × MapRate. At 1920x1080 and size 8.4375, x = 0.98 gives Map_X = 564.48 and
                // a screen x of 1236.48; (1236.48 − 960)/288 = 0.96, so deltaW = 0.96 × 15 × 0.3 =
                // 4.32 units. A centred mouse gives 0.
                Map_X = Map_W * mousePosX;
                Map_Y = Map_H * mousePosY;
                MapPScreenPos = new Vector3(Map_X + m_deltaW, Map_Y + m_deltaH, 0);

                Vector3 dir = (MapPScreenPos - ScreenCenternPos).normalized;

                float distanceDiffW = (MapPScreenPos.x - ScreenCenternPos.x) / (Map_W / 2f);
                float distanceDiffH = (MapPScreenPos.y - ScreenCenternPos.y) / (Map_H / 2f);

                float deltaW = distanceDiffW * (m_unitOfW / 2f) * MapRate;
                float deltaH = distanceDiffH * (m_unitOfH / 2f) * MapRate;
                Vector3 mousePos = new Vector3(deltaW, deltaH, 0);
                FollowMouseAnchor.localPosition = mousePos;
                break;
            case InputManager.TypeOfInputEquipment.Controller:
                if (VirtualCursorManager.VCursorMngIns.MoveType != VirtualCursorManager.MOVE_TYPE.FREE_MOVE) {
                    break;
                }
                // The virtual cursor's local position is measured from the screen centre in
                // pixels. Adding half the screen moves the origin to the corner before
                // normalizing, and the same mapping as the mouse follows.
                float vCursorPosX = VirtualCursorManager.VCursorMngIns.VirtualCursorObj.transform.localPosition.x + ScreenW * 0.5f;
                vCursorPosX = vCursorPosX / ScreenW;
                float vCursorPosY = VirtualCursorManager.VCursorMngIns.VirtualCursorObj.transform.localPosition.y + ScreenH * 0.5f;
                vCursorPosY = vCursorPosY / ScreenH;

                if (vCursorPosX > 0.98f)
                {
                    vCursorPosX = 0.98f;
                }
                if (vCursorPosX < 0.02f)
                {
                    vCursorPosX = 0.02f;
                }

                if (vCursorPosY > 0.98f)
                {
                    vCursorPosY = 0.98f;
                }
                if (vCursorPosY < 0.02f)
                {
                    vCursorPosY = 0.02f;
                }

                Map_X = Map_W * vCursorPosX;
                Map_Y = Map_H * vCursorPosY;
                MapPScreenPos = new Vector3(Map_X + m_deltaW, Map_Y + m_deltaH, 0);

                Vector3 direction = (MapPScreenPos - ScreenCenternPos).normalized;

                float WidthDis = (MapPScreenPos.x - ScreenCenternPos.x) / (Map_W / 2f);
                float HeightDis = (MapPScreenPos.y - ScreenCenternPos.y) / (Map_H / 2f);

                float delta_W = WidthDis * (m_unitOfW / 2f) * MapRate;
                float delta_H = HeightDis * (m_unitOfH / 2f) * MapRate;
                Vector3 vCursorPos = new Vector3(delta_W, delta_H, 0);
                FollowMouseAnchor.localPosition = vCursorPos;
                break;
        }
    }

    /// <summary>
    /// Snaps to a grid of 160 steps per unit. For example, 1.2345 becomes 197.52, rounds to 198,
    /// and returns 1.2375.
    /// </summary>
    public float RoundToNearestPixel(float unityUnits)
    {
        float valueInPixels = unityUnits * 160f;
        valueInPixels = Mathf.Round(valueInPixels);
        float roundedUnityUnits = valueInPixels / 160f;
        return roundedUnityUnits;
    }

    /// <summary>
    /// Places the camera on the player's rounded x and y with no smoothing, only while the game is
    /// ongoing and no UI module is open.
    /// </summary>
    private void TestFollow()
    {
        if (!CanFollowPlayer)
        {
            return;
        }
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }
        if (UIManager.UIMInstance.CurUITotalModule != UIManager.TotalModuleOfUI.Null)
        {
            return;
        }

        float x = RoundToNearestPixel(MainLevelScene.Instance.PlayerObj.transform.position.x);
        float y = RoundToNearestPixel(MainLevelScene.Instance.PlayerObj.transform.position.y);

        transform.position = new Vector3(x, y, transform.position.z);
    }

    /// <summary>
    /// False adds the source, even if it is already listed; true removes one occurrence of it. An
    /// object that disabled following twice therefore needs two enables before following resumes.
    /// </summary>
    public void ToggleCamFollow(bool targetToggle, GameObject sourceObj)
    {
        if (!targetToggle)
        {
            BanCamFollowGoList.Add(sourceObj);
        }
        else
        {
            if (BanCamFollowGoList.Contains(sourceObj))
            {
                BanCamFollowGoList.Remove(sourceObj);
            }
        }
        CanFollowPlayer = CheckIfCanFollow();
    }

    public bool CheckIfCanFollow()
    {
        if (BanCamFollowGoList.Count == 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Clears every ban at once, whichever source added it.
    /// </summary>
    public void RecoverFollowPermission()
    {
        BanCamFollowGoList.Clear();
        CanFollowPlayer = true;
    }

    /// <summary>
    /// Uses the same counting scheme as ToggleCamFollow, applied to the anchor ban list.
    /// </summary>
    public void ToggleAnchorMove(bool toggle, GameObject sourceObj)
    {
        if (!toggle)
        {
            BanAnchorMoveGoList.Add(sourceObj);
        }
        else
        {
            if (BanAnchorMoveGoList.Contains(sourceObj))
            {
                BanAnchorMoveGoList.Remove(sourceObj);
            }
        }

        if (BanAnchorMoveGoList.Count > 0)
        {
            CanAnchorMove = false;
            return;
        }
        CanAnchorMove = true;
    }

    public void RecoverAnchorMovePermission()
    {
        BanAnchorMoveGoList.Clear();
        CanAnchorMove = true;
    }

    /// <summary>
    /// Bans anchor movement under this object, glides the anchor to zero over the given time, and
    /// lifts that one ban on completion. This stops MoveWithMouse from overriding the tween while
    /// it runs.
    /// </summary>
    public void RePlaceAnchor(float time)
    {
        ToggleAnchorMove(false, gameObject);
        FollowMouseAnchor.DOLocalMove(Vector3.zero, time).OnComplete(() => {
            ToggleAnchorMove(true, gameObject);
        });
    }

    /// <summary>
    /// Puts the camera and the root on the target's x and y, each keeping its own z, and recentres
    /// the anchor.
    /// </summary>
    public void ResetCamPos(Vector3 targetPos)
    {
        transform.position = new Vector3(targetPos.x, targetPos.y, transform.position.z);
        RootTrans.position = new Vector3(targetPos.x, targetPos.y, RootTrans.position.z);
        FollowMouseAnchor.localPosition = Vector3.zero;
    }

    /// <summary>
    /// The duration is at least 0.5 s. Following is banned under this object so CameraFollow does
    /// not fight the tween. The tween moves MainCam's transform, keeping this transform's z, and
    /// the ban is lifted on completion.
    /// </summary>
    public void MoveToAssignedPos(Vector3 targetPos, float time)
    {
        if (time < 0.5f)
        {
            time = 0.5f;
        }

        ToggleCamFollow(false, gameObject);

        FollowMouseAnchor.localPosition = Vector3.zero;

        MainCam.transform.DOMove(new Vector3(targetPos.x, targetPos.y, transform.position.z), time).OnComplete(() => {
            ToggleCamFollow(true, gameObject);
        });
    }

    /// <summary>
    /// Same pattern as MoveToAssignedPos, aimed at the player's position when called; player
    /// movement during the tween is not tracked. Does nothing if there is no player.
    /// </summary>
    public void ReturnToPlayerPos(float time)
    {
        if (MainLevelScene.Instance.PlayerObj == null)
        {
            return;
        }
        if (time < 0.5f)
        {
            time = 0.5f;
        }

        ToggleCamFollow(false, gameObject);

        
        Vector3 _tp = new Vector3(MainLevelScene.Instance.PlayerObj.transform.position.x, MainLevelScene.Instance.PlayerObj.transform.position.y, transform.position.z);

        MainCam.transform.DOMove(_tp, time).OnComplete(() => {
            ToggleCamFollow(true, gameObject);
        });
        
    }

    /// <summary>
    /// This object is added to the anchor ban list twice, once here and once inside RePlaceAnchor,
    /// while the glide's completion removes only one entry. Anchor movement therefore stays banned
    /// until RecoverAnchorMovePermission or another enable from this object.
    /// </summary>
    public void DealOnPlayerDeath()
    {
        ToggleAnchorMove(false, gameObject);
        RePlaceAnchor(0.3f);
    }

    #endregion

    /// <summary>
    /// Sets the main and battle-info cameras together so both keep the same framing.
    /// </summary>
    public void ChangeOrthoCamSize(float size)
    {
        MainCam.orthographicSize = size;
        MainLevelScene.BattleInforCamera.orthographicSize = size;
    }

    public void RecoverOrthoCamSize()
    {
        MainCam.orthographicSize = m_OriCamSize;
        MainLevelScene.BattleInforCamera.orthographicSize = m_OriCamSize;
    }

    /// <summary>
    /// Measures the distance from the cached screen centre in half-screens. A point counts as
    /// inside only when both ratios are strictly below 1. For example, at 1920 wide, x = 1900 gives
    /// 940/960 ≈ 0.98, which is inside on that axis.
    /// </summary>
    public bool CheckWorldPosIfInCamera(Vector3 _worldPos)
    {
        Vector3 _onScreenPos = MainCam.WorldToScreenPoint(_worldPos) - ScreenCenternPos;
        float _halfDeltaW = Mathf.Abs(_onScreenPos.x / m_HalfScreenW);
        float _halfDeltaH = Mathf.Abs(_onScreenPos.y / m_HalfScreenH);
        if (_halfDeltaW < 1 && _halfDeltaH < 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns, in canvas units relative to the canvas centre, the point where the ray from the
    /// centre toward the enemy meets the canvas border.
    /// </summary>
    public Vector3 GetPosFromEnemyToward(Vector3 enemyWorldPos)
    {
        Vector3 _onScreenPos = MainCam.WorldToScreenPoint(enemyWorldPos); 
        Rect cs = UIManager.UIMInstance.UICanvas.GetComponent<RectTransform>().rect;

        // Rescales screen pixels to canvas size, then moves the origin to the canvas centre.
        _onScreenPos = new Vector3(_onScreenPos.x / Screen.width * cs.width, _onScreenPos.y / Screen.height * cs.height);
        _onScreenPos -= new Vector3(cs.width * 0.5f, cs.height * 0.5f, 0);

        // Beyond the top or bottom, y is clamped and x = y/k. Otherwise, beyond the left or right,
        // x is clamped and y = x·k. On a 1920x1080 canvas, (300, 900) gives y = 540, k = 3, x =
        // 180; (1200, 300) gives x = 960, k = 0.25, y = 240.
        lineK = _onScreenPos.y / _onScreenPos.x;
        if (_onScreenPos.y >= cs.height / 2f)
        {
            deltaH_ETipPos = cs.height / 2f;
            deltaW_ETipPos = deltaH_ETipPos / lineK;
        }
        else if (_onScreenPos.y <= -cs.height / 2f)
        {
            deltaH_ETipPos = -cs.height / 2f;
            deltaW_ETipPos = deltaH_ETipPos / lineK;
        }
        else {
            if (_onScreenPos.x >= cs.width / 2f) {
                deltaW_ETipPos = cs.width / 2f;
                deltaH_ETipPos = deltaW_ETipPos * lineK;
            }
            if (_onScreenPos.x <= -cs.width / 2f){
                deltaW_ETipPos = -cs.width / 2f;
                deltaH_ETipPos = deltaW_ETipPos * lineK;

            }
        }
        // Catches rays that leave through a side after solving from the top or bottom. For
        // example, (2000, 600) gives y = 540, k = 0.3 and x = 1800, which is clamped to 960.
        if (deltaW_ETipPos > cs.width / 2f) {
            deltaW_ETipPos = cs.width / 2f;
        }
        if (deltaW_ETipPos < -cs.width / 2f) {
            deltaW_ETipPos = -cs.width / 2f;
        }
        if (deltaH_ETipPos > cs.height / 2f) {
            deltaH_ETipPos = cs.height / 2f;
        }
        if (deltaH_ETipPos < -cs.height / 2f) {
            deltaH_ETipPos = -cs.height / 2f;
        }

        return new Vector3(deltaW_ETipPos, deltaH_ETipPos, 0);
    }
    /// <summary>
    /// These values persist between calls. For a point inside the canvas no branch assigns them, so
    /// the previous call's values are clamped and returned.
    /// </summary>
    float lineK;
    float deltaW_ETipPos;
    float deltaH_ETipPos;
    /// <summary>
    /// Tweens Camera.main rather than MainCam and leaves the battle-info camera unchanged. Any
    /// running size tween is killed first.
    /// </summary>
    public void TweenCameraOrthoSize(float newSize,float time) {

        if (CamOrthoSizeTw != null) {
            CamOrthoSizeTw.Kill();
        }
        CamOrthoSizeTw = Camera.main.DOOrthoSize(newSize, time);
    }
    public void RecoverCamOrthoSize(float time) {
        if (CamOrthoSizeTw != null)
        {
            CamOrthoSizeTw.Kill();
        }
        CamOrthoSizeTw = Camera.main.DOOrthoSize(m_OriCamSize, time);
    }

    #region 场景特效相关


    /// <summary>
    /// Shows the curtain at once in the given colour at the top sorting order, stopping any fade in
    /// progress.
    /// </summary>
    public void OpenEnviCurtainWithColor(Color theColor)
    {
        if (BlackCurtainTw != null)
        {
            BlackCurtainTw.Kill();
        }
        EnvironmentCurtain.sortingOrder = EnviCurtainTopRenderSort;
        EnvironmentCurtain.gameObject.SetActive(true);
        EnvironmentCurtain.color = theColor;
    }

    /// <summary>
    /// Starts fully transparent black and fades the alpha up to 1.
    /// </summary>
    public void OpenEnviCurtainWithFadeBlack(float fadeTime)
    {
        if (BlackCurtainTw != null)
        {
            BlackCurtainTw.Kill();
        }
        EnvironmentCurtain.sortingOrder = EnviCurtainTopRenderSort;
        EnvironmentCurtain.gameObject.SetActive(true);
        EnvironmentCurtain.color = new Color(0, 0, 0, 0);
        BlackCurtainTw = EnvironmentCurtain.DOFade(1, fadeTime);
    }

    /// <summary>
    /// Starts fully transparent black and fades the alpha to 0.44 over 0.6 s.
    /// </summary>
    public void OpenEnviCurtainAsPlayerPreDeath()
    {
        if (BlackCurtainTw != null)
        {
            BlackCurtainTw.Kill();
        }
        EnvironmentCurtain.sortingOrder = EnviCurtainTopRenderSort;
        EnvironmentCurtain.gameObject.SetActive(true);
        EnvironmentCurtain.color = new Color(0, 0, 0, 0);
        BlackCurtainTw = EnvironmentCurtain.DOFade(0.44f, 0.6f);
    }

    public void OpenEnviCurtainAsPlayerDeath()
    {
        OpenEnviCurtainWithColor(EnviCurtainColor_PlayerDeath);
    }

    /// <summary>
    /// Hides the curtain at once and restores the general cover colour. A fade already running is
    /// not killed here.
    /// </summary>
    public void CloseEnviCurtain()
    {
        EnvironmentCurtain.gameObject.SetActive(false);
        EnvironmentCurtain.color = EnviCurtainColor_GeneralCover;
    }

    /// <summary>
    /// Fades from the current alpha down to 0, and deactivates the curtain only when the fade
    /// completes.
    /// </summary>
    public void CloseEnviCurtainWithFadeBlack(float fadeTime)
    {
        if (BlackCurtainTw != null)
        {
            BlackCurtainTw.Kill();
        }
        BlackCurtainTw = EnvironmentCurtain.DOFade(0, fadeTime).OnComplete(()=> {
            EnvironmentCurtain.gameObject.SetActive(false);
        });
    }
    #endregion
}
