/*
 * Drives one arm of the Inquisitor boss. While the behavior-tree flag Building is true, the arm
 * ignores damage. After that, each hit is shown as a damage number and sent to the boss's pooled
 * arm health through HurtArms. InitAvatar collects the renderers of the extra Animator group so
 * that sorting order and hit flashes follow the base sprite. OnBuildComplete reveals that group
 * and clears Building, either at once or after a two-second coroutine when the boss reports
 * OnEnterState. AdditCompleteAct is the hook subclasses run at that moment, and OnEnterDeath hides
 * the group and stops any pending delay.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//宗教裁判所的「手臂」
public class InquisitorHand : BossBodyPartEnemy, IIndexAnimPlayer
{
    [Tooltip("手臂类型")]
    public HAND_TYPE HandType;
    [Tooltip("")]
    public Inquisitor.HAND_SIDE HandSide;

    [Header("")]
    [Tooltip("手臂进场动画完毕后显示部分")]
    public Animator[] AdditGroup;
    protected List<SpriteCustomRender> m_CustomSpriteRenderList = new List<SpriteCustomRender>();
    protected List<SpriteRenderer> m_AdditSpriteList = new List<SpriteRenderer>();

    protected string m_BuildingName = "Building";
    protected SharedBool m_Building;
    protected Inquisitor m_RelInquisitor;
    private SpriteCustomRender _customSpriteRender;
    /// <summary>
    /// Cached yield instruction reused by DelyBuildComplete, so each delayed completion waits two
    /// seconds.
    /// </summary>
    protected WaitForSeconds m_BuildCompleteDely = new WaitForSeconds(2.0f);


    //是否允许同步攻击
    public bool AbleSyncAtk
    {
        set { SetSyncAtk(value); }
        get { return GetSyncAtk(); }
    }
    /// <summary>
    /// Base arms have no synchronized attack: the getter reports false and the setter discards the
    /// value. The punch arm overrides both.
    /// </summary>
    protected virtual bool GetSyncAtk()
    {
        return false;
    }
    protected virtual void SetSyncAtk(bool value)
    {

    }


    protected override void OnSpawned()
    {
        base.OnSpawned();

        // Hurt and OnBuildComplete read and clear this same SharedBool, so the behavior tree must
        // define a bool with this name.
        m_Building = MyBT.GetVariable(m_BuildingName) as SharedBool;
        m_Building.Value = true;
    }
    public override void ActiveComponent()
    {
        base.ActiveComponent();
        // The logic collider stays off until AbleToGainDmg turns it back on.
        ToggleSelfLogicCollider(false);
    }
    public override void InitAvatar()
    {
        base.InitAvatar();

        EnemyAnimEvent tempInti;
        // Only group members that carry a SpriteCustomRender join the flash list. Every member's
        // SpriteRenderer lookup is kept for sorting.
        for (int i = 0; i < AdditGroup.Length; i++)
        {
            _customSpriteRender = AdditGroup[i].GetComponent<SpriteCustomRender>();
            if (_customSpriteRender)
            {
                m_CustomSpriteRenderList.Add(_customSpriteRender);
            }

            tempInti = AdditGroup[i].GetComponent<EnemyAnimEvent>();
            m_AdditSpriteList.Add(AdditGroup[i].GetComponent<SpriteRenderer>());

            if (tempInti)
            {
                tempInti.Init(this);
            }
        }
    }
    public override void UpdateSpriteRenderSort(int orderinlayer)
    {
        base.UpdateSpriteRenderSort(orderinlayer);

        for (int i = 0; i < m_AdditSpriteList.Count; i++)
        {
            // Extra parts draw one order above the base sprite; for example, base 10 puts them at
            // 11.
            m_AdditSpriteList[i].sortingOrder = orderinlayer + 1;
        }
    }

    public override void ColorFlashOnHited()
    {
        base.ColorFlashOnHited();

        for (int i = 0; i < m_CustomSpriteRenderList.Count; i++)
        {
            m_CustomSpriteRenderList[i].Z_StartFlashColorByHitted();
        }
    }
    public override void CancleColorFlashOnHited()
    {
        base.CancleColorFlashOnHited();

        for (int i = 0; i < m_CustomSpriteRenderList.Count; i++)
        {
            m_CustomSpriteRenderList[i].Z_StopFlashHittedColor();
        }
    }

    public override void AssignMyRelatedBoss(BasicBoss boss)
    {
        base.AssignMyRelatedBoss(boss);
        m_RelInquisitor = RelatedBoss as Inquisitor;
    }
    public override void Death()
    {
        base.Death();

        for (int i = 0; i < m_CustomSpriteRenderList.Count; i++)
        {
            m_CustomSpriteRenderList[i].Z_StopFlashHittedColor();
        }
    }
    public override void Hurt<T>(T sourceObj, BasicAvatar.TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos, bool ifTriggerPAb)
    {
        // Damage during building is dropped entirely, with no number, no flash and no health
        // change.
        if (m_Building.Value)
        {
            return;
        }

        Projectile.BasicProjectile tempProj = sourceObj as Projectile.BasicProjectile;
        bool tempCrit = false;
        if (tempProj)
        {
            tempCrit = tempProj.IsCritThisTime;
        }
        BattleInfoShowMng.BIMInstance.ShowBattleInfoText(tempCrit ? BattleInfoShowMng.TypeOfDmgInfo.CriticDamage : BattleInfoShowMng.TypeOfDmgInfo.NormalDamage, damage, transform.position, true);

        ColorFlashOnHited();
        // The arm keeps no health of its own here; the damage is pooled on the boss.
        m_RelInquisitor.HurtArms(damage);
    }

    public void PlayTargetAnim(int controllerIndex, string clipName)
    {
        AdditGroup[controllerIndex].Play(clipName);
    }

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int index, int layerIndex)
    {
        return AdditGroup[index].GetCurrentAnimatorStateInfo(layerIndex);
    }
    public virtual void OnBuildComplete()
    {
        for (int i = 0; i < AdditGroup.Length; i++)
        {
            AdditGroup[i].gameObject.SetActive(true);
        }

        // In the boss's entry phase, completion waits two seconds. The null check keeps repeated
        // calls from starting a second timer.
        if (m_RelInquisitor.OnEnterState)
        {
            if (m_DelyComplete == null)
            {
                m_DelyComplete = StartCoroutine(DelyBuildComplete());
            }
        }
        else
        {
            m_DelyComplete = null;
            m_Building.Value = false;
            AdditCompleteAct();
        }
    }

    public virtual void AbleToGainDmg()
    {
        ToggleSelfLogicCollider(true);
    }
    protected Coroutine m_DelyComplete;
    protected IEnumerator DelyBuildComplete()
    {
        yield return m_BuildCompleteDely;
        BuildComplete();
    }
    protected void BuildComplete()
    {
        m_DelyComplete = null;
        m_Building.Value = false;
        AdditCompleteAct();
    }
    protected virtual void AdditCompleteAct()
    {
    }

    public override void OnEnterDeath()
    {
        //toggle all image part
        base.OnEnterDeath();
        for (int i = 0; i < AdditGroup.Length; i++)
        {
            AdditGroup[i].gameObject.SetActive(false);
        }
        // Stopping the timer keeps BuildComplete from clearing Building after the arm has started
        // dying.
        if (m_DelyComplete != null)
        {
            StopCoroutine(m_DelyComplete);
            m_DelyComplete = null;
        }
    }


    //钻机手臂类型
    public enum HAND_TYPE
    {
        FIRE_POWER,
        PUNCH,
        DRILL,
        ELECTOR
    };
}
