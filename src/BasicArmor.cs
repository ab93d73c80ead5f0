/*
 * Armor equipment that keeps a shield pool and a structure pool on the owning player. It scales
 * their maxima from the data-table originals by the player's global rates and clamps them between
 * this armor's limits. InitData loads the originals and sets the first structure cap; OnBeEquiped
 * then recomputes both caps and the damage-void rate and pushes them onto RelativePlayer. Incoming
 * damage enters through Hurt, which applies the void rates and attacker bonuses before routing to
 * the shield or structure handlers, where shield overflow spills into structure. Heals and setters
 * clip to the current caps, and each path ends by refreshing the HP rate, the threshold triggers
 * and the UI bars.
 */
using UnityEngine;

public class BasicArmor : BodyEquipment
{
    //防弹衣相关
    [HideInInspector]
    public float MyShieldDmgVoidRate;
    [HideInInspector]
    public int MaxShieldVUpperLim = 5000;
    [HideInInspector]
    public int MaxStructVUpperLim = 5000;
    [HideInInspector]
    public int MaxShieldVLowerLim = 1;
    [HideInInspector]
    public int MaxStructVLowerLim = 50;

    [HideInInspector]
    public int OriMaxShieldValue;
    [HideInInspector]
    public int OriMaxStructValue;


    [HideInInspector]
    public int currentShieldV;
    [HideInInspector]
    public int currentStructV;

    [HideInInspector]
    public float ShieldValueRate;
    [HideInInspector]
    public float StructValueRate;
    [HideInInspector]
    public int FinalHurtVThisTime;

    /// <summary>
    /// Unclamped intermediate results; the Cur fields below hold the clamped values actually in
    /// force.
    /// </summary>
    protected float tempDmgVoidRate;
    protected int tempMaxShieldV;
    protected int tempMaxStructV;
    [HideInInspector]
    public float CurDmgVoidRate;
    [HideInInspector]
    public int CurMaxShieldV;
    [HideInInspector]
    public int CurMaxStructV;
    [HideInInspector]
    public ArmorDataForUI ADataForUI;
    /// <summary>
    /// Restores the unscaled structure cap; InitData or OnBeEquiped rescale it afterwards.
    /// </summary>
    protected override void OnSpawned()
    {
        base.OnSpawned();
        TypeOfEquipment = EquipmentType.Armor;
        MyBodyESkillKeyCode = "BodySkill";
        ExESkillKeyCode = "BodySkill";
        CurMaxStructV = OriMaxStructValue;
    }
    protected override void OnDespawned()
    {
        base.OnDespawned();
        CurMaxStructV = OriMaxStructValue;
    }

    /// <summary>
    /// The originals must be stored before UpdateMaxStructValueWhenInit, which scales
    /// OriMaxStructValue. The shield cap stays unscaled here until UpdateMaxShieldV runs on equip.
    /// </summary>
    protected override void InitData(int eid)
    {
        base.InitData(eid);
        ArmorData ad = GearData.GetArmorDetailInfor(eid);
        OriMaxShieldValue = ad.MaxSieldValue;
        OriMaxStructValue = ad.MaxStructValue;
        MyShieldDmgVoidRate = ad.VoidDamageRate;
        UpdateMaxStructValueWhenInit();
        // Structure starts full at the clamped cap.
        currentStructV = CurMaxStructV;
        CurDmgVoidRate = 0;
        ShieldValueRate = 0;
        StructValueRate = 1;
        CurMaxShieldV = OriMaxShieldValue;

    }
    /// <summary>
    /// Clamps the avatar's global delta into [DmgVoidRateLowerLim, DmgVoidRateUpperLim]: with
    /// limits 0 and 0.8, a delta of 0.95 gives 0.8 and -0.1 gives 0. The result is copied to the
    /// player's CurDamageVoidRate, which Hurt and CheckDmgCauseDeathThisTime read.
    /// </summary>
    public void UpdateDmgVoidRate()
    {
        tempDmgVoidRate = RelativeAvatar.GlobalDmgVoidDeltaValue;
        if (tempDmgVoidRate > RelativeAvatar.DmgVoidRateUpperLim)
        {
            CurDmgVoidRate = RelativeAvatar.DmgVoidRateUpperLim;
        }
        else if (tempDmgVoidRate <= RelativeAvatar.DmgVoidRateUpperLim && tempDmgVoidRate >= RelativeAvatar.DmgVoidRateLowerLim)
        {
            CurDmgVoidRate = tempDmgVoidRate;
        }
        else
        {
            CurDmgVoidRate = RelativeAvatar.DmgVoidRateLowerLim;
        }
        RelativePlayer.CurDamageVoidRate = CurDmgVoidRate;
    }

    /// <summary>
    /// Scales the original shield by the player's rate and clamps: 200 × 1.5 gives 300, and the int
    /// cast truncates, so 101 × 0.5 gives 50. The player is updated only when this armor is the one
    /// in ArmorMode.
    /// </summary>
    public void UpdateMaxShieldV()
    {
        tempMaxShieldV = (int)(OriMaxShieldValue * RelativePlayer.GlobalMaxShieldVRate);
        if (tempMaxShieldV > MaxShieldVUpperLim)
        {
            CurMaxShieldV = MaxShieldVUpperLim;
        }
        else if (tempMaxShieldV < MaxShieldVLowerLim)
        {
            CurMaxShieldV = MaxShieldVLowerLim;
        }
        else
        {
            CurMaxShieldV = tempMaxShieldV;
        }

        if (RelativePlayer.ArmorMode == this)
        {
            RelativePlayer.MaxShieldValue = CurMaxShieldV;
            if (RelativePlayer.ShieldValue > CurMaxShieldV)
            {
                // Shield above the new cap is removed: shield 350 with a cap of 300 unloads 50.
                int delta = (RelativePlayer.ShieldValue - CurMaxShieldV);
                RelativePlayer.UnloadShield(delta);
            }
            MachineLabUI.Instance.UpdateShieldBar();
        }
    }

    /// <summary>
    /// Same scaling and clamp as UpdateMaxShieldV, but it writes to the player without checking
    /// ArmorMode, and excess structure is cut directly instead of unloaded.
    /// </summary>
    public void UpdateMaxStructV()
    {
        tempMaxStructV = (int)(OriMaxStructValue * RelativePlayer.GlobalMaxStructVRate);
        if (tempMaxStructV > MaxStructVUpperLim)
        {
            CurMaxStructV = MaxStructVUpperLim;
        }
        else if (tempMaxStructV < MaxStructVLowerLim)
        {
            CurMaxStructV = MaxStructVLowerLim;
        }
        else
        {
            CurMaxStructV = tempMaxStructV;
        }

        RelativePlayer.MaxStructValue = CurMaxStructV;
        if (RelativePlayer.StructValue > CurMaxStructV)
        {
            RelativePlayer.StructValue = CurMaxStructV;
            // Structure just dropped, so the structure-threshold triggers re-evaluate.
            RelativePlayer.TriggerLTWPAbByStructV();
        }
        MachineLabUI.Instance.UpdateStructBar();
    }

    /// <summary>
    /// Same clamp as UpdateMaxStructV, but it reads the rate from MainLevelScene.PlayerSc and
    /// touches neither the player's values nor the UI, so InitData can call it.
    /// </summary>
    protected void UpdateMaxStructValueWhenInit()
    {
        tempMaxStructV = (int)(OriMaxStructValue * MainLevelScene.PlayerSc.GlobalMaxStructVRate);
        if (tempMaxStructV > MaxStructVUpperLim)
        {
            CurMaxStructV = MaxStructVUpperLim;
        }
        else if (tempMaxStructV < MaxStructVLowerLim)
        {
            CurMaxStructV = MaxStructVLowerLim;
        }
        else
        {
            CurMaxStructV = tempMaxStructV;
        }
    }

    /// <summary>
    /// Order matters: ArmorMode is set before UpdateMaxShieldV so that its check passes, and the
    /// caps are set before UpdatePropByArmor and the HP rate. During the Initialization game state,
    /// SpecialInitAction and the idle-sync coroutine are skipped.
    /// </summary>
    public override void OnBeEquiped(TypeOfEquipInstall actType)
    {
        base.OnBeEquiped(actType);
        transform.parent = RelativePlayer.ArmorPos;
        transform.localPosition = Vector3.zero;
        ShowSpriteAndInitAnim();
        RelativePlayer.ArmorMode = this;
        RelativePlayer.CalculateMoveSpeedPunishment();
        TotalState = EquipmentState.Active;
        
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Initialization)
        {
            SpecialInitAction();
            StartCoroutine(SyncIdleStateWithAnotherBE());
        }
        UpdateMaxShieldV();
        UpdateMaxStructV();

        RelativePlayer.UpdatePropByArmor(this);
        UpdateDmgVoidRate();
        RelativePlayer.CalculateHPRate();

        MachineLabUI.Instance.OnEquipComplete(this, actType);
    }

    /// <summary>
    /// The player's structure is saved into currentStructV before the base unload runs, and the
    /// player's shield cap drops to 1.
    /// </summary>
    public override void OnBeUnloaded(TypeOfEquipInstall actType)
    {
        UnLoadArmor(RelativePlayer.StructValue);
        RelativePlayer.MaxShieldValue = 1;
        base.OnBeUnloaded(actType);
        SpecialUnloadAction();
        BeHidden(2);
        RelativePlayer.CalculateMoveSpeedPunishment();
        MachineLabUI.Instance.OnUnloadComplete(this, actType);
    }

    /// <summary>
    /// Hands this armor's animator to the player and registers the armor with the sprite's
    /// animation-event component.
    /// </summary>
    public override void ShowSpriteAndInitAnim()
    {
        base.ShowSpriteAndInitAnim();
        RelativePlayer.m_ArmorAnim = EquipmentAnim;
        MySprite.GetComponent<BodyEquipAnimEvent>().InitAnimEvent(this);
        EquipmentAnim.SetBool("EnterLocked", false);
    }

    /// <summary>
    /// Draws the armor one sorting step above the player's base sprite; if there is no base sprite,
    /// the order set by the base call stays.
    /// </summary>
    public override void UpdateERenderSort(int baseSpriteSort)
    {
        base.UpdateERenderSort(baseSpriteSort);
        if (RelativePlayer.BaseSprite == null)
        {
            return;
        }
        MySpriteRender.sortingOrder = RelativePlayer.BaseSprite.sortingOrder + 1;
    }

    /// <summary>
    /// Predicts, without changing state, whether damage would bring structure to 0 or below,
    /// applying only the player's CurDamageVoidRate. Example: 100 damage at rate 0.2 is 80; with
    /// shield 30 and structure 50, the overflow is 50 and 50 - 50 = 0, so it returns true. With
    /// shield above 0, OnlyShield damage returns false.
    /// </summary>
    public virtual bool CheckDmgCauseDeathThisTime(BasicAvatar.TypeOfDmgOrHeal dmgVType, int dmgV)
    {
        bool will_Death = false;
        int v = Mathf.RoundToInt(dmgV * (1 - RelativePlayer.CurDamageVoidRate));
        if (RelativePlayer.ShieldValue > 0)
        {
            switch (dmgVType)
            {
                case BasicAvatar.TypeOfDmgOrHeal.Normal:
                    v = Mathf.RoundToInt(dmgV * (1 - RelativePlayer.CurDamageVoidRate));
                    if (RelativePlayer.ShieldValue - v >= 0)
                    {
                    }
                    else
                    {
                        int delta = v - RelativePlayer.ShieldValue;               
                        if(RelativePlayer.StructValue - delta <= 0)
                        {
                            will_Death = true;
                        }
                    }
                    break;

                case BasicAvatar.TypeOfDmgOrHeal.OnlyStruct:
                    if (RelativePlayer.StructValue - v <= 0)
                    {
                        will_Death = true;
                    }
                    break;
            }
        }
        else
        {
            if (RelativePlayer.StructValue - v <= 0)
            {
                will_Death = true;
            }
        }
        return will_Death;
    }

    /// <summary>
    /// Pipeline: CheckHurtRateBySpecificPAb, then × (1 - CurDamageVoidRate), then per-type factors.
    /// Example: 100 passing unchanged, void 0.2 gives 80, shield void 0.25 gives 60, and an
    /// attacker shield bonus of 0.5 gives 90. Normal damage with no shield skips the shield factors
    /// and flows through NormalShieldHurt into structure, and isShieldHurt picks the UI effect.
    /// </summary>
    public virtual void Hurt<T>(T sourceObj, BasicAvatar.TypeOfDmgOrHeal dmgVType, int damage)
    {
        FinalHurtVThisTime = 0;
        int damageV;
        bool isShieldHurt = true;
        damageV = RelativePlayer.CheckHurtRateBySpecificPAb(damage);
        damageV = Mathf.RoundToInt(damageV*(1 - RelativePlayer.CurDamageVoidRate));
        switch (dmgVType)
        {
            case BasicAvatar.TypeOfDmgOrHeal.Normal:
                if (RelativePlayer.ShieldValue > 0)
                {
                    damageV = Mathf.RoundToInt(damageV* (1 - MyShieldDmgVoidRate));
                    if (RelativePlayer.AvaHurtMeThisTime)
                    {
                        damageV = Mathf.RoundToInt(damageV * (1 + RelativePlayer.AvaHurtMeThisTime.CurExDmgRate2Shield));
                    }
                }
                else
                {
                    isShieldHurt = false;
                }
                NormalShieldHurt<T>(sourceObj, damageV);
                break;
            case BasicAvatar.TypeOfDmgOrHeal.OnlyShield:
                if (RelativePlayer.ShieldValue > 0)
                {
                    damageV = Mathf.RoundToInt(damageV* (1 - MyShieldDmgVoidRate));
                    if (RelativePlayer.AvaHurtMeThisTime)
                    {
                        damageV = Mathf.RoundToInt(damageV * (1 + RelativePlayer.AvaHurtMeThisTime.CurExDmgRate2Shield));
                    }
                }
                else
                {
                    isShieldHurt = false;
                    // Zeroed so FinalHurtVThisTime reports nothing when there was no shield to
                    // hit.
                    damageV = 0;
                }
                PureShieldHurt<T>(sourceObj, damageV);
                break;
            // Structure-only damage ignores the shield void rate and uses the attacker's structure
            // bonus instead.
            case BasicAvatar.TypeOfDmgOrHeal.OnlyStruct:
                if (RelativePlayer.AvaHurtMeThisTime)
                {
                    damageV = Mathf.RoundToInt(damageV * (1 + RelativePlayer.AvaHurtMeThisTime.CurExDmgRate2Struct));
                }
                isShieldHurt = false;
                StructHurt<T>(sourceObj, damageV);
                break;
        }
        FinalHurtVThisTime = damageV;
        RelativePlayer.TriggerLTWPAbByShieldNum();
        RelativePlayer.TriggerLTWPAbByStructV();
        MachineLabUI.Instance.UpdateAllPropertyBar();
        UIManager.OnDamageEffect(isShieldHurt);
    }
    
    /// <summary>
    /// The shield absorbs what it can and passes the rest to StructHurt: shield 30 and damage 90
    /// send 60 to structure, and the shield-hurt trigger receives 30. Mass and the move-speed
    /// penalty are recalculated whenever the shield changes.
    /// </summary>
    protected virtual void NormalShieldHurt<T>(T sourceObj, int damageV)
    {
        
        if (RelativePlayer.ShieldValue - damageV >= 0)
        {
            RelativePlayer.ShieldValue -= damageV;
            RelativePlayer.CalculateTotalMass();
            RelativePlayer.CalculateMoveSpeedPunishment();
            OnShieldHurt();
            RelativePlayer.TriggerOnShieldHurtPAb<T>(sourceObj,BasicAvatar.TypeOfDmgOrHeal.OnlyShield,damageV);

        }
        else
        {
            int delta = damageV - RelativePlayer.ShieldValue;
            RelativePlayer.ShieldValue = 0;
            RelativePlayer.CalculateTotalMass();
            RelativePlayer.CalculateMoveSpeedPunishment();
            OnShieldHurt();
            StructHurt<T>(sourceObj, delta);
            RelativePlayer.TriggerOnShieldHurtPAb<T>(sourceObj, BasicAvatar.TypeOfDmgOrHeal.OnlyShield, damageV - delta);
        }

        RelativePlayer.CalculateHPRate();
    }
    /// <summary>
    /// Never reaches structure: damage beyond the remaining shield is dropped, and the trigger
    /// receives only what was absorbed (shield 30, damage 90 gives 30). With no shield, only the HP
    /// rate is refreshed.
    /// </summary>
    protected virtual void PureShieldHurt<T>(T sourceObj, int damageV)
    {
        if (RelativePlayer.ShieldValue > 0)
        {
            int trueDmgV = damageV;
            if (RelativePlayer.ShieldValue - damageV >= 0)
            {
                RelativePlayer.ShieldValue -= damageV;
            }
            else
            {
                trueDmgV = RelativePlayer.ShieldValue;
                RelativePlayer.ShieldValue = 0;
            }   
            RelativePlayer.CalculateTotalMass();
            RelativePlayer.CalculateMoveSpeedPunishment();
            OnShieldHurt();
            RelativePlayer.TriggerOnShieldHurtPAb<T>(sourceObj, BasicAvatar.TypeOfDmgOrHeal.OnlyShield, trueDmgV);
        }
        RelativePlayer.CalculateHPRate();
    }
    /// <summary>
    /// The test is strictly &gt; 0, so damage equal to the remaining structure is lethal (50
    /// against 50). The lethal branch first sets structure to 1 and then lets
    /// TriggerOnTakeDeadlyDmgPAb decide; if it returns false, the player dies, or the tutorial
    /// phase fails instead.
    /// </summary>
    protected virtual void StructHurt<T>(T sourceObj, int damageV)
    {
        if (RelativePlayer.StructValue - damageV > 0)
        {
            RelativePlayer.StructValue -= damageV;
            currentStructV = RelativePlayer.StructValue;
            OnStructHurt();
            RelativePlayer.TriggerStructHurtPAb<T>(sourceObj, BasicAvatar.TypeOfDmgOrHeal.OnlyStruct, damageV);
        }
        else
        {
            RelativePlayer.StructValue = 1;
            if (RelativePlayer.TriggerOnTakeDeadlyDmgPAb())
            {
                OnStructHurt();
            }
            else
            {
                if (MainLevelScene.Instance.GamePart != MainLevelScene.PartOfGame.InTutorial)
                {
                    RelativePlayer.Death();
                }
                else
                {
                    TutorialManager.TutorialMngIns.PlayerFailInThisPhase();
                }
            }
        }
        RelativePlayer.CalculateHPRate();
    }
    /// <summary>
    /// Forces structure to 1 whatever it was, then refreshes the mirror, ratio, HP rate, triggers
    /// and bars.
    /// </summary>
    public void LimitStructToOne()
    {
        RelativePlayer.StructValue = 1;
        currentStructV = RelativePlayer.StructValue;
        OnStructHurt();
        RelativePlayer.CalculateHPRate();
        RelativePlayer.TriggerLTWPAbByStructV();
        MachineLabUI.Instance.UpdateAllPropertyBar();
    }
    
    /// <summary>
    /// Overridable hooks; by default they only recompute the fill ratios.
    /// </summary>
    protected virtual void OnShieldHurt()
    {
        OnShieldVChanged();
    }
    protected virtual void OnStructHurt()
    {
        OnStructVChanged();
    }

    /// <summary>
    /// Normal heals fill structure first and overflow into shield: structure 80 of 100 healed by 50
    /// gives 20 structure and 30 shield. OnGetShieldVFromZero fires before shield is added to an
    /// empty pool. The number shown is the full value for Normal but the amount actually applied
    /// for the single-pool types.
    /// </summary>
    public virtual void BeHealed(BasicAvatar.TypeOfDmgOrHeal healType, int value)
    {
        int trueValue = value;
        switch (healType)
        {
            case BasicAvatar.TypeOfDmgOrHeal.Normal:
                if (RelativePlayer.StructValue + value <= CurMaxStructV)
                {
                    RecoverStruct(value);
                }
                else
                {
                    if (RelativePlayer.ShieldValue == 0)
                    {
                        RelativePlayer.OnGetShieldVFromZero();
                    }
                    // Room left in structure; the remainder, value - deltaA, goes to the shield.
                    int deltaA = CurMaxStructV - RelativePlayer.StructValue;
                    RecoverStruct(deltaA);
                    RelativePlayer.AddShieldOnce(value - deltaA);
                    OnShieldHealed();
                }
                break;

            case BasicAvatar.TypeOfDmgOrHeal.OnlyShield:
                if (RelativePlayer.ShieldValue == 0)
                {
                    RelativePlayer.OnGetShieldVFromZero();
                }
                trueValue = RelativePlayer.AddShieldOnce(value);
                OnShieldHealed();
                break;
            case BasicAvatar.TypeOfDmgOrHeal.OnlyStruct:
                trueValue = RecoverStruct(value);
                break;
        }
        RelativePlayer.CalculateHPRate();

        RelativePlayer.TriggerLTWPAbByShieldNum();
        RelativePlayer.TriggerLTWPAbByStructV();
        BattleInfoShowMng.BIMInstance.ShowBattleInfoText(BattleInfoShowMng.TypeOfDmgInfo.NormalHeal, trueValue, transform.position, true);
    }

    /// <summary>
    /// Clips to CurMaxStructV and returns the amount actually added: structure 90 of 100 healed by
    /// 30 returns 10.
    /// </summary>
    protected virtual int RecoverStruct(int value)
    {
        int trueValue = value;
        if (RelativePlayer.StructValue + value <= CurMaxStructV)
        {
            RelativePlayer.StructValue += value;
        }
        else
        {
            trueValue = CurMaxStructV - RelativePlayer.StructValue;
            RelativePlayer.StructValue = CurMaxStructV;
        }

        currentStructV = RelativePlayer.StructValue;
        OnStructHealed();
        RelativePlayer.CalculateHPRate();
        MachineLabUI.Instance.UpdateAllPropertyBar();
        return trueValue;
    }

    protected virtual void OnShieldHealed()
    {
        OnShieldVChanged();
    }

    protected virtual void OnStructHealed()
    {
        OnStructVChanged();
    }

    /// <summary>
    /// Float division, so the ratio is fractional: 150 of 300 gives 0.5.
    /// </summary>
    protected virtual void OnShieldVChanged()
    {
        ShieldValueRate = (float)RelativePlayer.ShieldValue / (float)CurMaxShieldV;
    }
    protected virtual void OnStructVChanged()
    {
        StructValueRate = (float)RelativePlayer.StructValue / (float)CurMaxStructV;
    }

    /// <summary>
    /// Fills structure to the current cap and refreshes the HP rate, structure triggers and bars.
    /// </summary>
    public virtual void SetArmorFullStruct()
    {
        RelativePlayer.StructValue = CurMaxStructV;
        currentStructV = CurMaxStructV;
        RelativePlayer.CalculateHPRate();
        RelativePlayer.TriggerLTWPAbByStructV();
        MachineLabUI.Instance.UpdateAllPropertyBar();
    }

    /// <summary>
    /// Only the upper side is clamped: with a cap of 300, 500 gives 300, while smaller values are
    /// written as given.
    /// </summary>
    public virtual void SetArmorAssignedStruct(int assignedV)
    {
        if (assignedV <= CurMaxStructV)
        {
            RelativePlayer.StructValue = assignedV;
            currentStructV = assignedV;
        }
        else
        {
            RelativePlayer.StructValue = CurMaxStructV;
            currentStructV = CurMaxStructV;
        }

        RelativePlayer.CalculateHPRate();
        RelativePlayer.TriggerLTWPAbByStructV();
        MachineLabUI.Instance.UpdateAllPropertyBar();
    }

    /// <summary>
    /// Same upper-only clamp for the shield, which also fires the shield-count triggers.
    /// </summary>
    public virtual void SetArmorAssignedShield(int value)
    {
        if (value <= CurMaxShieldV)
        {
            RelativePlayer.ShieldValue = value;
            currentShieldV = value;
        }
        else
        {
            RelativePlayer.ShieldValue = CurMaxShieldV;
            currentShieldV = CurMaxShieldV;
        }
        RelativePlayer.CalculateHPRate();
        RelativePlayer.TriggerLTWPAbByShieldNum();
        MachineLabUI.Instance.UpdateAllPropertyBar();
    }


    protected override void Update()
    {
        base.Update();
    }

    protected void CalculateVDRate()
    {
    }

    /// <summary>
    /// OnBeUnloaded passes the player's structure here so the removed armor keeps it.
    /// </summary>
    public virtual void UnLoadArmor(int remainStructV)
    {
        currentStructV = remainStructV;
    }

    public override void ShowDetailBox()
    {
        base.ShowDetailBox();
    }

    /// <summary>
    /// ArmorDataForUI is a struct declared without initialisation, so every field must be assigned
    /// before it is copied to ADataForUI. It reports the unscaled maxima, and it overwrites an
    /// existing dictionary entry but never adds a new one.
    /// </summary>
    public override void PackageDataForUI()
    {
        ArmorDataForUI data;

        data.Name = EquipmentName;

        data.Mass = Mass;

        data.Description = StoryInfo;
        data.VoidDamageRate = MyShieldDmgVoidRate;
        data.MaxSieldValue = OriMaxShieldValue;
        data.MaxStructValue = OriMaxStructValue;
        data.CurrentStructValue = currentStructV;

        data.AbilityDescription = AbilityInfo;
        data.AbilityDescriptionUp1 = AbUpgradeInfo01;
        data.AbilityDescriptionUp2 = AbUpgradeInfo02;

        data.PerPointAbUpDesc = PerPointAbUpDescStr;

        ADataForUI = data;

        if (MachineLabUI.Instance.EquipGearPanle.ArmorUIDataDic.ContainsKey(EquipmentID))
        {
            MachineLabUI.Instance.EquipGearPanle.ArmorUIDataDic[EquipmentID] = ADataForUI;
        }
    }
}
