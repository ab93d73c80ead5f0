/*
 * Controls full-screen UI overlays: a black bottom curtain for area generation and door
 * transitions, a cinematic border pair, and a chained player-death sequence. The death chain
 * starts in StartPlayerDeathCurtainShow and advances through the OnAnimEndEvent handlers
 * subscribed in Start. The end of the boom line triggers the final boom, whose end shows the death
 * flag, the text and the upload effect. The end of the upload either opens a random-ability
 * selection panel or waits and returns to the spawn point. Awake stores the instance in a static
 * field.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core.Easing;
using UnityEngine;
using UnityEngine.UI;

public class SceneCurtainCtrl : MonoBehaviour
{
    public static SceneCurtainCtrl CurtainCtrlIns;

    [Tooltip("底层基础幕布")]    public Image BottomCurtain;
    [Tooltip("玩家通过房门时的幕布变暗时间")] public float FadeTimeWhenPassDoor = 0.5f;
    
    [Tooltip("加载关卡的图标")] public GameObject GenerateIcon;
    [SerializeField] protected GameObject m_GenerLab;
    [SerializeField] protected Animator m_GenerIconAnim;
    [SerializeField] protected RuntimeAnimatorController m_ChinaVerGenIconAnim;

    [Tooltip("红光闪烁幕布")] public Image ScreenFx_RedFlash;

    [Pixeye.Unity.Foldout("玩家死亡相关", true)] 
    [Tooltip("玩家死亡时幕布变暗时间")] public float FadeTimeWhenPlayerDie = 1.5f;
    [Tooltip("玩家死亡爆炸线特效")] public UIEffectObj UIEffect_PDeathBoomLine;
    [Tooltip("进入死亡最终爆炸的等待时间")] public float WaitTimeForEnterFinalBoom = 1.5f;
    [Tooltip("爆炸结束时花屏幕布")] public UIEffectObj UIEffect_PDeathFinalBoom;
    [Tooltip("玩家死亡屏幕标志")] public GameObject UIEffect_PDeathFlag;
    [Tooltip("玩家死亡屏幕文字")] public Text PDeathWord;
    [Tooltip("玩家死亡后 数据上传特效")] public UIEffectObj UIEffect_PlayerUpload;
    [Tooltip("重回大厅前等待时间")]  public float WaitTimeBeforeBackToHall = 2f;
    
    [Pixeye.Unity.Foldout("屏幕效果相关", true)]
    [Tooltip("电影边框组")] public GameObject MovieBorderGroup;
    [Tooltip("上边框")] public Image MovieBorder_Up;
    [Tooltip("下边框")] public Image MovieBorder_Down;
    [Tooltip("边框高度占比")] public float MovieBorderHeightRate = 0.12f;
    [Tooltip("边框移动时间")] public float MovieBorderMoveTime = 0.6f;

    [Pixeye.Unity.Foldout("屏幕效果相关", false)]
    [Tooltip("屏幕警告特效")] public CautionMaskAnimEvent CautionMask;

    protected Tweener MovieUpBorderTw_Show;
    protected Tweener MovieDownBorderTw_Show;
    protected Tweener MovieUpBorderTw_Hide;
    protected Tweener MovieDownBorderTw_Hide;
    
    
    public enum TypeForUse{ PassRoomDoor, PlayerDeath}
    private void Awake()
    {
        CurtainCtrlIns = this;
    }
    private void Start()
    {
        // These subscriptions drive the death sequence; without them the chain stops once the boom
        // line appears.
        UIEffect_PDeathBoomLine.OnAnimEndEvent += OnPDeathBoomLineEnd;
        UIEffect_PDeathFinalBoom.OnAnimEndEvent += OnPDeathFinalBoomEnd;
        UIEffect_PlayerUpload.OnAnimEndEvent += OnUploadEffectEnd;
    }

    #region 区域生成前/后的幕布控制
    
    public void ToggleGenerationStuff(bool toggle)
    {
        // The colour is reset to opaque black on each call, because CurtainFadeCover and DoFade
        // leave the curtain at other alpha values.
        BottomCurtain.color = Color.black;
        BottomCurtain.gameObject.SetActive(toggle);
        GenerateIcon.SetActive(toggle);
    }
    #endregion


    #region 通过房门时的幕布控制
    
    //遮罩幕布
    public void CurtainFadeCover(TypeForUse useType)
    {
        // The curtain starts fully transparent, so the tween fades it from 0 to 1 over the chosen
        // time; unknown types use 0.5 s.
        BottomCurtain.color = new Color(0,0,0,0);
        BottomCurtain.gameObject.SetActive(true);

        float time = 0.5f;
        switch(useType) {
            case TypeForUse.PassRoomDoor:
                time = FadeTimeWhenPassDoor;
                break;
            case TypeForUse.PlayerDeath:
                time = FadeTimeWhenPlayerDie;
                break;
            default:
                break;
        }
        
        BottomCurtain.DOFade(1f, time);
    }

    protected Coroutine m_CoroFade;
    public void CurtainFadeRemove(TypeForUse useType)
    {

        float time = 0.5f;
        switch(useType) {
            case TypeForUse.PassRoomDoor:
                time = FadeTimeWhenPassDoor;
                break;
            case TypeForUse.PlayerDeath:
                time = FadeTimeWhenPlayerDie;
                break;
            default:
                break;
        }

        // Stopping the previous coroutine keeps two fades from writing the alpha at the same time.
        if(m_CoroFade!=null)
        {
            StopCoroutine(m_CoroFade);
        }

        // The curtain is disabled only when the fade finishes; a stopped coroutine never runs this
        // callback.
        m_CoroFade = StartCoroutine(DoFade(BottomCurtain, 0f, time, Ease.Linear, () => {
               BottomCurtain.gameObject.SetActive(false);
         }));
    }


    /// <summary>
    /// Moves the image alpha toward _finalValue using unscaled time, so the fade keeps running
    /// while Time.timeScale is 0.
    /// </summary>
    protected IEnumerator DoFade(Image _img, float _finalValue, float _duration, Ease _easeType, System.Action _onComplete)
    {
        float timer = 0f;
        while (timer < _duration)
        {
            yield return null;
            // With Ease.Linear, percent is timer divided by _duration, for example 0.25 at 0.125 s
            // of a 0.5 s fade.
            float percent = EaseManager.Evaluate(_easeType, default(EaseFunction), timer, _duration, 0f, 0f);
            // Lerping from the current alpha each frame moves it by a fraction of what remains.
            // For example, alpha 1 with percent 0.25 becomes 0.75.
            _img.color = new Color(_img.color.r, _img.color.g, _img.color.b, Mathf.Lerp(_img.color.a, _finalValue, percent));
            timer += Time.unscaledDeltaTime;
        }

        // Snaps to the exact target, because the loop can end before percent reaches 1.
        _img.color = new Color(_img.color.r, _img.color.g, _img.color.b, _finalValue);
        _onComplete?.Invoke();
        m_CoroFade = null;
    }

    private void OpenBottomCurtainAsBlack()
    {
        BottomCurtain.gameObject.SetActive(true);
        BottomCurtain.color = new Color(0,0,0,1);
    }


    #endregion


    #region 玩家死亡时黑屏控制

    //玩家死亡时 开启爆炸特效
    public IEnumerator StartPlayerDeathCurtainShow()
    {
        // The red flash starts at 0.4 alpha and rises to 1 over 0.6 s, and the movie borders begin
        // sliding in 0.2 s later.
        ScreenFx_RedFlash.color = new Color(1,1,1,0.4f);
        ScreenFx_RedFlash.gameObject.SetActive(true);

        ScreenFx_RedFlash.DOFade(1f, 0.6f);
        
        yield return new WaitForSeconds(0.2f);
        ShowMovieBorder();
        
        // After WaitTimeForEnterFinalBoom (1.5 s by default) the boom line effect is enabled, and
        // the end of its animation continues in OnPDeathBoomLineEnd.
        yield return new WaitForSeconds(WaitTimeForEnterFinalBoom);
        UIEffect_PDeathBoomLine.gameObject.SetActive(true);
        MainLevelScene.PlayerSc.StopDeathBoom01Effect();
    }
    
    //死亡爆炸线特效结束
    protected void OnPDeathBoomLineEnd()
    {
        UIEffect_PDeathBoomLine.gameObject.SetActive(false);
        StartCoroutine(PDeathFinalBoom());
    }

    protected IEnumerator PDeathFinalBoom()
    {
        MainLevelScene.PlayerSc.SpawnDeathBoom02();
        yield return new WaitForSeconds(0.2f);
        
        MainLevelScene.Instance.MainCamControl.OpenEnviCurtainAsPlayerDeath();
        yield return new WaitForSeconds(0.1f);
        UIEffect_PDeathFinalBoom.gameObject.SetActive(true);
    }
    
    protected void OnPDeathFinalBoomEnd()
    {
        // An opaque black curtain hides the scene behind the death flag, text and upload effect
        // that follow.
        OpenBottomCurtainAsBlack();
        MainLevelScene.Instance.MainCamControl.CloseEnviCurtain();
        UIEffect_PDeathFinalBoom.gameObject.SetActive(false);
        
        UIEffect_PDeathFlag.SetActive(true);
        PDeathWord.gameObject.SetActive(true);
        
        UIEffect_PlayerUpload.gameObject.SetActive(true);
    }

    //玩家死亡最后的上载特效 上载完毕
    protected void OnUploadEffectEnd()
    {
        UIEffect_PlayerUpload.gameObject.SetActive(false);

        // The stored value is a float truncated to int, so 2.7 gives 2 trades.
        int tradeNumber = (int)PlayerExtraData.GetValueNode<float>("DeathLoop_TradeNum").NodeValue;
        // The panel opens only with at least one trade and at least one installed random ability.
        // Otherwise the after-death abilities are cleared and the return is delayed by
        // WaitTimeBeforeBackToHall.
        if(tradeNumber>0 && MachineLabUI.Instance.TalentPoolManager.InstalledRandomPAbList.Count>0)
        {
            UIManager.UIMInstance.ToggleUICamera(true);
            // Effects are cleared before the panel opens, and the return to the spawn point runs
            // from the panel's callback.
            TotalExitPlayerDeathEffect();
            DeathLoopManager.OpenDeathRandomPAbSelectPanel(tradeNumber, UIManager.UIMInstance.UICanvas.transform, () =>{
                StartCoroutine(MainLevelScene.Instance.BackToBornPlace());
            });
        }
        else
        {
            DeathLoopManager.ClearAfterDeathPAb();
            StartCoroutine(WaitThenBackToBornPlace());
        }		
    }

    protected IEnumerator WaitThenBackToBornPlace()
    {
        yield return new WaitForSeconds(WaitTimeBeforeBackToHall);
        TotalExitPlayerDeathEffect();
        StartCoroutine(MainLevelScene.Instance.BackToBornPlace());
    }

    //玩家重返大厅前 处理
    protected void TotalExitPlayerDeathEffect()
    {
        ScreenFx_RedFlash.gameObject.SetActive(false);
        UIEffect_PDeathBoomLine.gameObject.SetActive(false);
        BottomCurtain.gameObject.SetActive(false);
        UIEffect_PDeathFinalBoom.gameObject.SetActive(false);
        
        UIEffect_PDeathFlag.SetActive(false);
        PDeathWord.gameObject.SetActive(false);
        
        UIEffect_PlayerUpload.gameObject.SetActive(false);
        
        HideMovieBorder();
    }

    #endregion

    #region 电影边框相关控制
    public void ShowMovieBorder()
    {
        MovieBorderGroup.SetActive(true);

        // The layout uses a 1920x1080 reference; with the default rate of 0.12, each border is
        // 129.6 high.
        Vector2 sizeDelta = new Vector2(1920f, 1080f * MovieBorderHeightRate);
        MovieBorder_Up.rectTransform.sizeDelta = sizeDelta;
        MovieBorder_Down.rectTransform.sizeDelta = sizeDelta;

        // The upper border starts centred at 604.8 (540 + 64.8), fully above the top edge, and
        // moves down by its height to 475.2; the bottom border mirrors this.
        float posY = 540 + 1080f * MovieBorderHeightRate / 2f;
        MovieBorder_Up.rectTransform.localPosition = new Vector3(0, posY, 0);
        MovieUpBorderTw_Show = MovieBorder_Up.rectTransform.DOLocalMoveY(posY - 1080f * MovieBorderHeightRate, MovieBorderMoveTime);

        posY = -540 - 1080f * MovieBorderHeightRate / 2f;
        MovieBorder_Down.rectTransform.localPosition = new Vector3(0, posY, 0);
        MovieDownBorderTw_Show = MovieBorder_Down.rectTransform.DOLocalMoveY(posY + 1080f * MovieBorderHeightRate, MovieBorderMoveTime);
    }

    public void HideMovieBorder()
    {
        // Killing the show tweens keeps them from fighting the hide tweens if hiding starts
        // mid-slide.
        if(MovieUpBorderTw_Show!=null)
        {
            MovieUpBorderTw_Show.Kill();
        }
        if(MovieDownBorderTw_Show!=null)
        {
            MovieDownBorderTw_Show.Kill();
        }

        // Hiding uses Screen.height instead of the 1080 reference. On a 1080-pixel screen with
        // rate 0.12, the upper border moves to 540 - 64.8 + 129.6 = 604.8.
        float posY = Screen.height/2f - Screen.height * MovieBorderHeightRate / 2f;
        MovieUpBorderTw_Hide = MovieBorder_Up.rectTransform.DOLocalMoveY(posY + Screen.height * MovieBorderHeightRate, MovieBorderMoveTime);

        posY = -Screen.height/2f + Screen.height * MovieBorderHeightRate / 2f;
        MovieDownBorderTw_Hide = MovieBorder_Down.rectTransform.DOLocalMoveY(posY - Screen.height * MovieBorderHeightRate, MovieBorderMoveTime).OnComplete(()=>{
               MovieBorderGroup.SetActive(false); 
        });
    }
    #endregion
}
