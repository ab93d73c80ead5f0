/*
 * Draws an avatar's health bar as two side-by-side segments, structure and then shield, each sized
 * by its share of the total maximum and filled by its current value. InitBehavAvaHPBar must run
 * first: it binds the avatar, picks the bar type, reads the bar width and lays out the segments
 * through InitAllBar. Damage updates set the main fill at once, while an optional effect bar
 * trails behind with a DOTween fill and fade. TotalUpdateHPBar then applies the global display
 * mode. Buff, debuff and dot tips are pooled UI objects tracked here and returned to UIPool on
 * despawn.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BehavAvaHPBar : BasicBattleInfoUI
{
    /// <summary>
    /// Hp条在BehavAva中对应类型
    /// </summary>
    public enum TotalTypeOfHpBar {
        GeneralEnemy = 0,
        Boss = 1,
        Automata = 2,
    }

    /// <summary>
    /// FollowAvaHeadHpBarPos makes LateUpdate track the avatar's HPBarPos every frame. Fixed leaves
    /// the bar where it was placed.
    /// </summary>
    public enum TypeOfFollowAva {
        FollowAvaHeadHpBarPos = 0,
        Fixed = 1,
    }
    /// <summary>
    /// 这个BehavAva中归属的类型
    /// </summary>
    [HideInInspector]
    public BehavAvatar MyBehavAva;
    /// <summary>
    /// Typed views of MyBehavAva, set only for the matching class type by InitBehavAvaHPBar.
    /// Otherwise they keep whatever they held before.
    /// </summary>
    [HideInInspector]
    public Enemy MyEnemy;
    [HideInInspector]
    public BasicBoss MyBoss;
    [HideInInspector]
    public Automata MyAm;

    [Header("基础相关")]
    [Tooltip("Hp条总类型")]
    public TotalTypeOfHpBar HpBarTotalType;
    [Tooltip("血条跟随ava方式")]
    public TypeOfFollowAva FollowAvaType;
    /// <summary>
    /// When true, SetHPBarInvisible returns early, so the bar can't be hidden through it.
    /// </summary>
    [Tooltip("")]
    public bool AlwaysDisplay;
    [Tooltip("装甲值条")]
    public Image ShieldBar;
    [Tooltip("结构值条")]
    public Image StructBar;
    [Tooltip("底层背景条")]
    public Image BottomBar;
    /// <summary>
    /// Cached by InitAllBar from the avatar's current maxima. Each rate is one maximum's share of
    /// their sum, so the two rates add up to 1 when the sum is non-zero.
    /// </summary>
    protected int MaxShieldV;
    protected int MaxStructV;
    protected float ShieldVRate;
    protected float StructVRate;

    /// <summary>
    /// Width of this bar's RectTransform, read once at init. Both segments are laid out inside it.
    /// </summary>
    protected float BarTotalLength;

    /// <summary>
    /// Optional trailing bars. Every use is null-checked, so a prefab may leave them unset.
    /// </summary>
    [Tooltip("装甲值下降表现条")]
    public Image ShieldEffectBar;
    [Tooltip("结构值下降表现条")]
    public Image StructEffectBar;
    [Tooltip("血条下降表现时间")]
    public float HpBarFallEffectTime = 1.2f;

    [Header("Dot层数提示")]
    [Tooltip("")]
    public GameObject DotLayerTipPre;
    [Tooltip("")]
    public Transform DotTipParent;
    /// <summary>
    /// Dot tips currently spawned from UIPool, kept so they can be despawned before a rebuild or on
    /// despawn.
    /// </summary>
    protected List<Transform> LitDotTipList = new List<Transform>();

    [Header("BuffIcon相关")]
    [Tooltip("")]
    public RectTransform BuffIconPos;
    [Tooltip("")]
    public RectTransform DebuffPos;

    /// <summary>
    /// Spawned icon for each buff kind. A kind sits in at most one of these two maps at a time,
    /// because CheckBuffIcon removes it from the other map whenever it adds it to one.
    /// </summary>
    protected Dictionary<IconManager.IconForBehavAva, Transform> m_SpawnedBuffIconDic = new Dictionary<IconManager.IconForBehavAva, Transform>();
    protected Dictionary<IconManager.IconForBehavAva, Transform> m_SpawnedDebuffIconDic = new Dictionary<IconManager.IconForBehavAva, Transform>();

    /// <summary>
    /// Images whose alpha FAD mode fades out and that FadOut and DirectToggle restore to 1.
    /// </summary>
    [Tooltip("渐变Image组件")]
    public Image[] FadGroup;

    /// <summary>
    /// Pool reset. Removes dot tips, re-lays out the bars from the still-bound avatar, and despawns
    /// any icon that is still spawned before clearing both maps, so the next life starts with no
    /// icons.
    /// </summary>
    public override void OnDespawned() {
        base.OnDespawned();
        RemoveAllDotTip();
        InitAllBar();
        foreach (var item in m_SpawnedBuffIconDic.Keys) {
            if (UIPool.IsSpawned(m_SpawnedBuffIconDic[item])) {
                UIPool.Despawn(m_SpawnedBuffIconDic[item]);
            }
        }
        foreach (var item in m_SpawnedDebuffIconDic.Keys) {
            if (UIPool.IsSpawned(m_SpawnedDebuffIconDic[item])) {
                UIPool.Despawn(m_SpawnedDebuffIconDic[item]);
            }
        }
        m_SpawnedBuffIconDic.Clear();
        m_SpawnedDebuffIconDic.Clear();
    }

    /// <summary>
    /// Must be called before any update method. Enemy avatars whose total class is Boss also get
    /// MyBoss and the Boss type. Other class types leave HpBarTotalType as it was. BarTotalLength
    /// is read before InitAllBar because the layout depends on it. UIPool is taken from UIManager
    /// only if none is set yet.
    /// </summary>
    public virtual void InitBehavAvaHPBar(BehavAvatar ava) {
        MyBehavAva = ava;
        switch (MyBehavAva.ClassType) {
            case BasicAvatar.TypeOfClass.Enemy:
                MyEnemy = MyBehavAva as Enemy;
                HpBarTotalType = TotalTypeOfHpBar.GeneralEnemy;
                if (MyEnemy.EnemyTotalClass == Enemy.TotalClassOfEnemy.Boss) {
                    MyBoss = MyEnemy as BasicBoss;
                    HpBarTotalType = TotalTypeOfHpBar.Boss;
                }
                break;
            case BasicAvatar.TypeOfClass.Automata:
                MyAm = MyBehavAva as Automata;
                HpBarTotalType = TotalTypeOfHpBar.Automata;
                break;
        }

        BarTotalLength = this.transform.GetComponent<RectTransform>().sizeDelta.x;
        InitAllBar();

        if (UIPool == null) {
            UIPool = UIManager.UIMInstance.UIPool;
        }
    }

    /// <summary>
    /// Lays out both segments from the current maxima. For example, maxima of 30 shield and 70
    /// structure on a 200 px bar give a 140 px structure segment and a 60 px shield segment placed
    /// at x 140. Fill is current value over maximum, and a zero maximum gives 0 instead of
    /// dividing. Effect bars copy the main bars' rects, become opaque white and take the same fill,
    /// so no trailing strip shows after a reset.
    /// </summary>
    protected virtual void InitAllBar() {
        MaxShieldV = MyBehavAva.CurMaxShieldV;
        MaxStructV = MyBehavAva.CurMaxStructV;
        ShieldVRate = (float)MaxShieldV / (float)(MaxShieldV + MaxStructV);
        StructVRate = (float)MaxStructV / (float)(MaxShieldV + MaxStructV);

        StructBar.rectTransform.sizeDelta = new Vector2(BarTotalLength * StructVRate, StructBar.rectTransform.sizeDelta.y);
        ShieldBar.rectTransform.sizeDelta = new Vector2(BarTotalLength * ShieldVRate, ShieldBar.rectTransform.sizeDelta.y);
        ShieldBar.rectTransform.anchoredPosition = new Vector3(BarTotalLength * StructVRate, 0, 0);

        if (StructEffectBar) {
            StructEffectBar.rectTransform.anchoredPosition = StructBar.rectTransform.anchoredPosition;
            StructEffectBar.rectTransform.sizeDelta = StructBar.rectTransform.sizeDelta;
            StructEffectBar.color = new Color(1f, 1f, 1f, 1f);
        }

        if (ShieldEffectBar) {
            ShieldEffectBar.rectTransform.anchoredPosition = ShieldBar.rectTransform.anchoredPosition;
            ShieldEffectBar.rectTransform.sizeDelta = ShieldBar.rectTransform.sizeDelta;
            ShieldEffectBar.color = new Color(1f, 1f, 1f, 1f);
        }

        ShieldBar.fillAmount = MaxShieldV == 0 ? 0 : (float)MyBehavAva.ShieldValue / (float)MaxShieldV;
        StructBar.fillAmount = MaxStructV == 0 ? 0 : (float)MyBehavAva.StructValue / (float)MaxStructV;
        if (StructEffectBar) StructEffectBar.fillAmount = StructBar.fillAmount;
        if (ShieldEffectBar) ShieldEffectBar.fillAmount = ShieldBar.fillAmount;
    }

    /// <summary>
    /// Hides by scaling to zero rather than deactivating the bar. It also collapses and deactivates
    /// the buff row and collapses the debuff row.
    /// </summary>
    public void SetHPBarInvisible() {
        if (AlwaysDisplay) {
            return;
        }
        this.transform.localScale = Vector3.zero;
        BuffIconPos.localScale = Vector3.zero;
        DebuffPos.localScale = Vector3.zero;
        BuffIconPos.gameObject.SetActive(false);
    }

    /// <summary>
    /// Applies the global display setting. ALWAYS_TURN_OFF and FAD change nothing here.
    /// ONLY_NOT_FULL shows the bar only when EntireHPRate is neither exactly 1 nor exactly 0: 0.5
    /// shows it, while 1 or 0 collapses it. The buff row object is set active in both branches, and
    /// nothing happens when no avatar is bound.
    /// </summary>
    public void SetHPBarVisible() {
        switch(TotalMMManager.TotalMMMng.EnemyHPBarDisplayType) {
            case TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.ALWAYS_TURN_ON:
                DirectToggle(true);
                break;
            case TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.ALWAYS_TURN_OFF:
                break;
            case TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.ONLY_NOT_FULL:
                if (MyBehavAva) {
                    if (MyBehavAva.EntireHPRate != 1 && MyBehavAva.EntireHPRate != 0) {
                        this.transform.localScale = Vector3.one * BattleInfoShowMng.BIMInstance.EnemyHPBarScale;
                        BuffIconPos.localScale = Vector3.one;
                        DebuffPos.localScale = Vector3.one;
                        BuffIconPos.gameObject.SetActive(true);
                    } else {
                        this.transform.localScale = Vector3.zero;
                        BuffIconPos.localScale = Vector3.zero;
                        DebuffPos.localScale = Vector3.zero;
                        BuffIconPos.gameObject.SetActive(true);
                    }
                }
                break;
            case TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.FAD:
                break;
        }
    }

    /// <summary>
    /// Runs after every Update, so the bar follows the avatar's HPBarPos at its final position for
    /// the frame. It does this only in FollowAvaHeadHpBarPos mode and only while an avatar is
    /// bound.
    /// </summary>
    private void LateUpdate() {
        if (FollowAvaType == TypeOfFollowAva.FollowAvaHeadHpBarPos) {
            if (MyBehavAva) {
                FollowAWorldPos(MyBehavAva.HPBarPos);
            }
        }
    }

    /// <summary>
    /// The main fill jumps straight to targetRate. The effect bar is reset to opaque, then tweened
    /// to the same fill and to alpha 0.4 over HpBarFallEffectTime, leaving a fading strip that
    /// shows the amount lost. The display mode is re-applied afterwards.
    /// </summary>
    public virtual void UpdateShieldBar(float targetRate) {
        ShieldBar.fillAmount = targetRate;
        if (ShieldEffectBar) {
            ShieldEffectBar.color = new Color(1f, 1f, 1f, 1f);
            ShieldEffectBar.DOFillAmount(targetRate, HpBarFallEffectTime);
            ShieldEffectBar.DOFade(0.4f, HpBarFallEffectTime);
        }

        TotalUpdateHPBar();
    }

    /// <summary>
    /// Sets both fills at once, with no tweens and without re-applying the display mode.
    /// </summary>
    public virtual void UpdateShieldBarWithoutAnim(float targetRate) {
        ShieldBar.fillAmount = targetRate;
        if (ShieldEffectBar) ShieldEffectBar.fillAmount = targetRate;
    }

    public virtual void UpdateStructBar(float targetRate) {
        StructBar.fillAmount = targetRate;
        if (StructEffectBar) {
            StructEffectBar.color = new Color(1f, 1f, 1f, 1f);
            StructEffectBar.DOFillAmount(targetRate, HpBarFallEffectTime);
            StructEffectBar.DOFade(0.4f, HpBarFallEffectTime);
        }

        TotalUpdateHPBar();
    }

    public virtual void UpdateStructBarWithoutAnim(float targetRate) {
        StructBar.fillAmount = targetRate;
        if (StructEffectBar) StructEffectBar.fillAmount = targetRate;
    }

    /// <summary>
    /// FAD mode reveals the bar and restarts its fade countdown on every change. ONLY_NOT_FULL
    /// hides the bar only when EntireHPRate is exactly 1, so unlike SetHPBarVisible it keeps an
    /// empty bar shown. Other modes are left alone.
    /// </summary>
    protected void TotalUpdateHPBar() {
        switch (TotalMMManager.TotalMMMng.EnemyHPBarDisplayType) {
            case TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.FAD:
                FadOut();
                break;
            case TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.ONLY_NOT_FULL:
                if (MyBehavAva.EntireHPRate == 1) {
                    DirectToggle(false);
                } else {
                    DirectToggle(true);
                }
                break;
        }
    }

    /// <summary>
    /// Rebuilds the tips from scratch: the old ones are despawned, then dotTipNum new ones are
    /// spawned under DotTipParent at unit scale. A count of zero or less leaves none.
    /// </summary>
    public virtual void UpdateDotLayerTips(int dotTipNum) {
        RemoveAllDotTip();
        for (int i = 0; i < dotTipNum; i++) {
            Transform tip = UIPool.Spawn(DotLayerTipPre);
            tip.transform.SetParent(DotTipParent);
            tip.localScale = Vector3.one;
            LitDotTipList.Add(tip);
        }
    }

    /// <summary>
    /// Despawns every tracked tip and empties the list, so a second call does nothing.
    /// </summary>
    public virtual void RemoveAllDotTip() {
        for (int i = 0; i < LitDotTipList.Count; i++) {
            UIPool.Despawn(LitDotTipList[i]);
        }
        LitDotTipList.Clear();
    }

    public void AddBuffIcono() {

    }

    public void RemoveBuffIcon() {
        
    }

    /// <summary>
    /// The sign of function picks the icon. Positive ensures a buff icon and drops any debuff icon
    /// of that kind, zero drops both, and negative ensures a debuff icon and drops the buff icon.
    /// An icon already present is kept, so +0.2 followed by +0.5 leaves a single buff icon.
    /// </summary>
    public void CheckBuffIcon(IconManager.IconForBehavAva buffIconType, float function) {
        if (function > 0) {
            if (!m_SpawnedBuffIconDic.ContainsKey(buffIconType)) {
                m_SpawnedBuffIconDic.Add(buffIconType, GetBuffIcon(buffIconType, 1));
            }
            if (m_SpawnedDebuffIconDic.ContainsKey(buffIconType)) {
                if (UIPool.IsSpawned(m_SpawnedDebuffIconDic[buffIconType])) {
                    UIPool.Despawn(m_SpawnedDebuffIconDic[buffIconType]);
                }
                m_SpawnedDebuffIconDic.Remove(buffIconType);
            }
        } else if (function == 0) {
            if (m_SpawnedBuffIconDic.ContainsKey(buffIconType)) {
                if (UIPool.IsSpawned(m_SpawnedBuffIconDic[buffIconType])) {
                    UIPool.Despawn(m_SpawnedBuffIconDic[buffIconType]);
                }
                m_SpawnedBuffIconDic.Remove(buffIconType);
            }
            if (m_SpawnedDebuffIconDic.ContainsKey(buffIconType)) {
                if (UIPool.IsSpawned(m_SpawnedDebuffIconDic[buffIconType])) {
                    UIPool.Despawn(m_SpawnedDebuffIconDic[buffIconType]);
                }
                m_SpawnedDebuffIconDic.Remove(buffIconType);
            }
        } else {
            if (!m_SpawnedDebuffIconDic.ContainsKey(buffIconType)) {
                m_SpawnedDebuffIconDic.Add(buffIconType, GetBuffIcon(buffIconType, -1));
            }
            if (m_SpawnedBuffIconDic.ContainsKey(buffIconType)) {
                if (UIPool.IsSpawned(m_SpawnedBuffIconDic[buffIconType])) {
                    UIPool.Despawn(m_SpawnedBuffIconDic[buffIconType]);
                }
                m_SpawnedBuffIconDic.Remove(buffIconType);
            }
        }
    }

    /// <summary>
    /// A detailType above 0 picks the up variant and parents it under BuffIconPos; otherwise the
    /// down variant goes under DebuffPos. Unstop and Invincible have a single icon, placed by the
    /// same sign rule. Returns null without spawning when no pool is set.
    /// </summary>
    protected Transform GetBuffIcon(IconManager.IconForBehavAva buffIconType, int detailType) {
        if (UIPool == null) {
            return null;
        }
        Transform result = null;
        switch (buffIconType) {
            case IconManager.IconForBehavAva.Atk:
                result = UIPool.Spawn(detailType > 0 ? IconManager.IconIns.AtkUp : IconManager.IconIns.AtkDown);
                break;
            case IconManager.IconForBehavAva.DmgAvoid:
                result = UIPool.Spawn(detailType > 0 ? IconManager.IconIns.AvoidUp : IconManager.IconIns.AvoidDown);
                break;
            case IconManager.IconForBehavAva.Spd:
                result = UIPool.Spawn(detailType > 0 ? IconManager.IconIns.SpdUp : IconManager.IconIns.SpdDown);
                break;
            case IconManager.IconForBehavAva.AtkSpd:
                result = UIPool.Spawn(detailType > 0 ? IconManager.IconIns.AtkSpdUp : IconManager.IconIns.AtkSpdDown);
                break;
            case IconManager.IconForBehavAva.CritChance:
                result = UIPool.Spawn(detailType > 0 ? IconManager.IconIns.CritChanceUp : IconManager.IconIns.CritChanceDown);
                break;
            case IconManager.IconForBehavAva.Unstop:
                result = UIPool.Spawn(IconManager.IconIns.UnStop);
                break;
            case IconManager.IconForBehavAva.Invincible:
                result = UIPool.Spawn(IconManager.IconIns.Invincible);
                break;
        }
        result.SetParent(detailType > 0 ? BuffIconPos : DebuffPos);
        result.localPosition = Vector3.zero;
        result.localScale = Vector3.one;
        return result;
    }

    /// <summary>
    /// Fade tweens currently running, kept so a new reveal or toggle can kill them.
    /// </summary>
    protected List<Tween> m_FadAnimGroup = new List<Tween>();
    private Tween _tempTw;
    /// <summary>
    /// Shows the bar at full alpha now and starts a fresh 3 second countdown. Any countdown already
    /// running is stopped first, so repeated damage keeps putting off the fade.
    /// </summary>
    public void FadOut() {
        this.transform.localScale = Vector3.one * BattleInfoShowMng.BIMInstance.EnemyHPBarScale;
        KillAllFadAnim();
        for (int i = 0; i < FadGroup.Length; i++) {
            FadGroup[i].color = new Color(FadGroup[i].color.r, FadGroup[i].color.g, FadGroup[i].color.b, 1);
        }
        if (m_FadoutTimer != null) {
            StopCoroutine(m_FadoutTimer);
        }
        m_FadoutTimer = StartCoroutine(FadoutTimer());

    }

    /// <summary>
    /// Handle of the pending countdown, kept so FadOut and DirectToggle can stop it.
    /// </summary>
    protected Coroutine m_FadoutTimer;
    protected IEnumerator FadoutTimer() {
        yield return new WaitForSeconds(3);
        ActuFadout();
    }

    /// <summary>
    /// Fades every FadGroup image to alpha 0 over 1 second. The list is cleared when the first
    /// tween completes; all tweens start together with the same duration.
    /// </summary>
    protected void ActuFadout() {
        KillAllFadAnim();
        for (int i = 0; i < FadGroup.Length; i++) {
            _tempTw = FadGroup[i].DOFade(0, 1);
            m_FadAnimGroup.Add(_tempTw);
        }
        if (m_FadAnimGroup.Count >= 1) {
            m_FadAnimGroup[0].OnComplete(() => {
                m_FadAnimGroup.Clear();
            });
        }
    }

    /// <summary>
    /// Kills each stored fade tween before clearing the list, so none keeps fading after alpha has
    /// been restored.
    /// </summary>
    protected void KillAllFadAnim() {
        for (int i = 0; i < m_FadAnimGroup.Count; i++) {
            TweenExtensions.Kill(m_FadAnimGroup[i]);
        }
        m_FadAnimGroup.Clear();
    }

    /// <summary>
    /// Hard show or hide. Restores full alpha, sets the scale to the configured bar scale or to
    /// zero, and cancels both the fade countdown and any running fade. This overrides FAD behaviour
    /// until the next FadOut.
    /// </summary>
    public void DirectToggle(bool toggle) {
        for (int i = 0; i < FadGroup.Length; i++) {
            FadGroup[i].color = new Color(FadGroup[i].color.r, FadGroup[i].color.g, FadGroup[i].color.b, 1);
        }
        this.transform.localScale = toggle ? (Vector3.one * BattleInfoShowMng.BIMInstance.EnemyHPBarScale) : Vector3.zero;
        if (m_FadoutTimer != null) {
            StopCoroutine(m_FadoutTimer);
            m_FadoutTimer = null;
        }
        KillAllFadAnim();
    }

}
