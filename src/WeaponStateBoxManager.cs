/*
 * Coordinates the two WeaponStateBox instances for the player's two weapon slots.
 * InitWeaponBoxState reads both weapons from MainLevelScene, shows boxes only for filled slots,
 * toggles the swap and active-cooling widgets, and puts the current weapon's box at OriPos1 in
 * front. SwitchWeaponBox slides the boxes outward, and when that finishes WBMoveBack reorders
 * them, swaps the faded and recovered looks, and slides them into exchanged spots. Heat, overheat
 * and recovery calls are passed to box 1 or 2 by index, and other indexes are ignored.
 */
using DG.Tweening;
using UnityEngine;
using Weapon;
using UnityEngine.UI;

public class WeaponStateBoxManager : MonoBehaviour
{
    [Tooltip("")]
    public float TwTime = 0.4f;

    [Tooltip("")]
    public WeaponStateBox WB01;
    [Tooltip("")]
    public WeaponStateBox WB02;

    [Tooltip("")]
    public RectTransform SWRoot;
    [Tooltip("")]
    public Image SWIcon;
    [Tooltip("")]
    public Animator SWBanTipAnim;

    [Tooltip("主动散热UI根节点")]
    public GameObject ActiveDisHeatRoot;
    [Tooltip("主动散热图片")]
    public Image PlayerActiveDisheatIcon;
    [Tooltip("玩家主动散热CD")]
    public Image PlayerDissHeatCDImg;
    [Tooltip("主动散热冷却完毕提示")]
    public Animator ActiveCoolCompleteTip;
    [Tooltip("主动散热不可用动画提示")]
    public Animator ActiveCoolDisableAnim;
    [Tooltip("主动散热可用颜色")]
    public Color ActiveDisHeatColor;
    [Tooltip("主动散热不可用颜色")]
    public Color InActiveDisHeatColor;

    [Tooltip("WB1原始点位")]
    public Transform OriPos1;
    [Tooltip("WB2原始点位")]
    public Transform OriPos2;
    [Tooltip("左侧移动目标点")]
    public Transform LeftPosForWB1;
    [Tooltip("右侧移动目标点")]
    public Transform RightPosForWB2;

    private Tweener WB1Tw;
    private Tweener WB2Tw;


    //玩家状态
    BasicWeapon w1;
    BasicWeapon w2;
    
    public void InitWeaponBoxState(int curWIndex)
    {
        w1 = MainLevelScene.PlayerSc.Weapon01;
        w2 = MainLevelScene.PlayerSc.Weapon02;

        // The swap widget needs both weapons, while the active-cooling root needs at least one.
        if(!w1||!w2)
        {
            //如果有一个武器是空的，关掉切换武器UI
            SWRoot.gameObject.SetActive(false);
        }
        else
        {
            SWRoot.gameObject.SetActive(true);
        }

        if(!w1&&!w2)
        {
            //关闭主动散热根节点
            ActiveDisHeatRoot.gameObject.SetActive(false);
        }
        else
        {
            ActiveDisHeatRoot.gameObject.SetActive(true);
        }

        if (w1)
        {
            WB01.gameObject.SetActive(true);
        }
        else
        {
            WB01.gameObject.SetActive(false);
        }

        if(w2)
        {
            WB02.gameObject.SetActive(true);
        }
        else
        {
            WB02.gameObject.SetActive(false);
        }

        //初始化主副武器状态
        switch (curWIndex)
        {
            //以1号为主武器
            case 1:
                WB01.SetOriginState(0);
                WB01.transform.position = OriPos1.position;

                WB02.SetOriginState(1);
                WB02.transform.position = OriPos2.position;
                break;
            //以2号为主武器
            case 2:
                WB01.SetOriginState(1);
                WB01.transform.position = OriPos2.position;

                WB02.SetOriginState(0);
                WB02.transform.position = OriPos1.position;
                break;
        }
    }

    public void SwitchWeaponBox(int targetIndex)
    {
        // Earlier move tweens are paused so they don't compete with the new ones. WBMoveBack runs
        // only when WB02's outward tween completes, and a paused tween never fires its OnComplete.
        if(WB1Tw!=null)
        {
            WB1Tw.Pause();
        }
        if(WB2Tw!=null)
        {
            WB2Tw.Pause();
        }

        WB1Tw = WB01.transform.DOMove(LeftPosForWB1.position, TwTime);
        WB2Tw = WB02.transform.DOMove(RightPosForWB2.position, TwTime).OnComplete( () => 
        {
            WBMoveBack(targetIndex);
        }
        );
    }

    private void WBMoveBack(int targetIndex)
    {
        switch (targetIndex)
        {
            // WB01 becomes the front, recovered box at OriPos1, and WB02 fades and moves to
            // OriPos2. Case 2 mirrors this.
            case 1:
                WB01.transform.SetSiblingIndex(1);
                WB02.transform.SetSiblingIndex(0);

                WB01.BoxRecover();
                WB02.BoxFade();
                WB01.transform.DOMove(OriPos1.position, TwTime);
                WB02.transform.DOMove(OriPos2.position, TwTime);

                break;
            case 2:
                WB01.transform.SetSiblingIndex(0);
                WB02.transform.SetSiblingIndex(1);

                WB01.BoxFade();
                WB02.BoxRecover();
                WB01.transform.DOMove(OriPos2.position, TwTime);
                WB02.transform.DOMove(OriPos1.position, TwTime);
                break;
        }
    }

    /// <summary>
    /// withTwAnim chooses the tweened fill over an instant set. WeaponHUD refreshes whatever the
    /// index, even when no box matched.
    /// </summary>
    public void UpdateHeatState(int targetIndex, float rate, bool withTwAnim)
    {
        switch (targetIndex)
        {
            case 1:
                if(withTwAnim)
                {
                    WB01.AssginHeatBarProcessWithAnim(rate);
                }
                else
                {
                    WB01.AssignHeatBarProcess(rate);
                }
                break;
            case 2:
                if (withTwAnim)
                {
                    WB02.AssginHeatBarProcessWithAnim(rate);
                }
                else
                {
                    WB02.AssignHeatBarProcess(rate);
                }
                break;
        }

        BattleInfoShowMng.BIMInstance.WeaponHUD.UpdateHeatHUD();
    }

    public void HeatBarEnterSH(int targetIndex, float overHeatTime)
    {
        switch (targetIndex)
        {
            case 1:
                WB01.EnterSuperHeat(overHeatTime);
                break;
            case 2:
                WB02.EnterSuperHeat(overHeatTime);
                break;
        }
    }
    public void RecoverHeatBarFromOH(int targetIndex, float time)
    {
        switch (targetIndex)
        {
            case 1:
                WB01.RecoverFromOH(time);
                break;
            case 2:
                WB02.RecoverFromOH(time);
                break;
        }
    }

    /// <summary>
    /// ToggleActiveCool and ToggleSW share the same available and unavailable colors.
    /// </summary>
    public void ToggleActiveCool(bool flag)
    {
        PlayerActiveDisheatIcon.color = flag ? ActiveDisHeatColor : InActiveDisHeatColor;
    }

    public void ToggleSW(bool flag)
    {
        SWIcon.color = flag ? ActiveDisHeatColor : InActiveDisHeatColor;
    }


    public void ToggleWeaponBox(bool flag)
    {
        // Scale zero hides the boxes while their objects stay active, so their tweens and
        // coroutines keep running.
        transform.localScale = flag? Vector3.one : Vector3.zero;
    }

    public void ShowCDBanTip()
    {
        // Only a disabled animator is enabled and rebound, which restarts it from its default
        // state. Calls made while it is still enabled do nothing.
        if (!SWBanTipAnim.enabled)
        {
            SWBanTipAnim.enabled = true;
            SWBanTipAnim.Rebind();
        }
    }

    /// <summary>
    /// Stops both overheat countdowns and hides their overheat visuals.
    /// </summary>
    public void ResetWeaponStateBox()
    {
        WB01.ResetBox();
        WB02.ResetBox();
    }
}
