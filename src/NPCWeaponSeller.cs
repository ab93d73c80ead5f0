/*
 * A traveling seller that hands the player a weapon in exchange for a curse. While active and not
 * done, it plays a looping cart sound and answers three dialogue events. One picks a weapon ID
 * from the loot manager and reports whether one exists; one builds that weapon, sends it to the
 * machine lab UI and attaches the chosen debuff; and one plays the closing animations, sets
 * m_CompleteThisTime and unsubscribes. OnLangChange writes the reward-and-curse text for the
 * current language into the result dialogue node, and it runs on spawn, on language change and
 * before the weapon is given. The completion flag is saved in NPCWeaponSellerSaveData and replayed
 * in ResetMidway.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GraphSpace;
using MMMobile;

using PlayTextSupport;
/// <summary>
/// 武器商人NPC
/// </summary>
public class NPCWeaponSeller : BasicNPC, IMidwaySaveable
{
    /// <summary>
    /// One row per language in the order of the switch in OnLangChange, Chinese first and Korean
    /// last; each row has four debuff texts indexed by m_DebuffIdx.
    /// </summary>
    private string[][] _buffText = new string[][]
    {
        new string[]{"结构值降低15%", "攻击力降低10%", "移动速度降低5%", "装甲值降低10%" },
        new string[]{ "↓ 15% Structure", "↓ 10% ATK", "↓ 5% MS", "↓ 10% Armour Pieces" },
        new string[]{"構造値が15％減少", "攻撃力が10％減少", "移動速度が5%減少", "装甲値が10%減少" },
        new string[]{ "↓ 15% Massima Struttura", "↓ 5% STK", "↓ 5% MS", "↓ 10% Armatura Massima" },
        new string[]{ "↓ 15% Estructura Máxima", "↓ 5% STK", "↓ 5% MS", "↓ 10% Armadura Máxima" },
        new string[]{ "↓ 15% da Estrutura Máxima", "↓ 5% do STK", "↓ 5% da Velocidade Máxima", "↓ 10% da Armadura Máxima" },
        new string[]{ "↓ 15% Max. Struktur", "↓ 5% ATK", "↓ 5% Bew.-Ges.", "↓ 10% Max. Rüstung" },
        new string[]{ "↓ 15 % de la Structure Max", "↓ 5 % ATK", "↓ 5 % VD", "↓ 10 % de l'Armure Max" },
        new string[]{ "HP 15% 감소", "공격력 10% 저하", "이동 속도 5% 저하", "방어구 10% 감소" }
    };
    /// <summary>
    /// Entry i is applied to the player while entry i of each _buffText row is shown, so the two
    /// must list the debuffs in the same order.
    /// </summary>
    [SerializeField] protected BasicPassiveAbility[] m_DebuffAbilities;
    /// <summary>
    /// 仓库架动画
    /// </summary>
    [SerializeField] protected Animator m_Banner;
    /// <summary>
    /// 箱子动画
    /// </summary>
    [SerializeField] protected Animator[] m_Boxs;
    /// <summary>
    /// debuff强度
    /// </summary>
    [SerializeField] protected float m_DmgPercent;
    /// <summary>
    /// 该事件是否完成
    /// </summary>
    protected bool m_CompleteThisTime;
    /// <summary>
    /// 获得物品后的反应点
    /// </summary>
    [SerializeField] protected DialogueNode m_ResultNode;
    /// <summary>
    /// 负面buff序号
    /// </summary>
    protected int m_DebuffIdx;
    /// <summary>
    /// 旅行者推车上的声音表现物
    /// </summary>
    [SerializeField] protected GameObject m_CarLoopSFX;
    /// <summary>
    /// The loop sound instance started in ActiveNPC; it is stopped when the weapon is taken or when
    /// the NPC goes inactive before completion.
    /// </summary>
    protected SoundEffectObj m_SpawnedLoopSFX;

    /// <summary>
    /// 当玩家离开游戏时 提取数据挥着复制
    /// </summary>
    /// <returns></returns>
    public override SaveDataContainer ExtractMidway()
    {
        return new SaveDataContainer(new NPCWeaponSellerSaveData(this));
    }


    /// <summary>
    /// 当游戏终端之后读取数据复制
    /// </summary>
    /// <param name="_container"></param>
    public override void RedoMidway(SaveDataContainer _container)
    {
        base.RedoMidway(_container);
    }


    /// <summary>
    /// 当游戏重设数据
    /// </summary>
    /// <param name="_container"></param>
    public override void ResetMidway(SaveDataContainer _container)
    {
        base.ResetMidway(_container);

        var dataInfo = _container.Unbox<NPCWeaponSellerSaveData>();
        m_CompleteThisTime = dataInfo.CompleteThisTime;
        // Triggers GotWeapon and enables the NPC, banner and box animators so a restored completed
        // seller shows its closed state; the map icon is marked complete as well.
        if (m_CompleteThisTime)
        {
            MyAnimator.SetTrigger("GotWeapon");
            MyAnimator.enabled = true;
            m_Banner.SetTrigger("GotWeapon");
            m_Banner.enabled =true;
            foreach (var item in m_Boxs)
            {
                item.enabled = true; 
                item.SetTrigger("GotWeapon");
            }
            LittleMapManager.ChangeMapIcon(RelativeDungRoom.URPortal.LinkedRoom, LittleMapManager.RoomIconType.UnderRoom_Complete, LittleMapManager.ActionType.Add);
        }
    }


    protected IEnumerator DelyDisableAnim()
    {
        // Disabling the animators one second after a trigger stops them from updating further.
        yield return new WaitForSeconds(1f);
        MyAnimator.enabled = false;
        m_Banner.enabled =false;
        foreach (var item in m_Boxs)
        {
            item.enabled = false;
        }
    }


    /// <summary>
    /// 当生成的时候
    /// </summary>
    protected override void OnSpawned()
    {
        base.OnSpawned();
        // Rebind puts each pooled animator back to its default state before reuse.
        MyAnimator.Rebind();
        m_Banner.Rebind();
        foreach (var item in m_Boxs)
        {
            item.Rebind();
        }
        m_DebuffIdx = Random.Range(0, m_DebuffAbilities.Length);
        m_DebuffIdx = 0;
        // Subscribed here and removed in OnDespawned; the immediate call fills the result node for
        // the language in use now.
        UITextManager.Instance.OnLangChangeEvent += OnLangChange;
        OnLangChange();
    }


    /// <summary>
    /// 当回到对象池的时候
    /// </summary>
    protected override void OnDespawned()
    {
        base.OnDespawned();
        UITextManager.Instance.OnLangChangeEvent -= OnLangChange;
    }


    private void OnLangChange()
    {
        // Both parts start empty, so a language without a case writes an empty string into the
        // result node.
        string val1 = "", val2 = "";
        switch (TotalMMManager.TotalMMMng.GameLanguage)
        {
            case TotalMMManager.LanguageOfGame.Chinese:
                val1 = "获得强力武器\n获得诅咒: ";
                val2 = _buffText[0][m_DebuffIdx];
                break;
            case TotalMMManager.LanguageOfGame.English:
                val1 = "Get powerful weapon\nGet Cursed:";
                val2 = _buffText[1][m_DebuffIdx];
                break;
            case TotalMMManager.LanguageOfGame.Japanese:
                val1 = "強力な武器を入手\n呪われろ: ";
                val2 = _buffText[2][m_DebuffIdx];
                break;
            case TotalMMManager.LanguageOfGame.Italy:
                val1 = "Ottieni un\'arma leggendaria\nOttieni la maledizione:";
                val2 = _buffText[3][m_DebuffIdx];
                break;
            case TotalMMManager.LanguageOfGame.Spain:
                val1 = "Obtener un arma legendaria\nObtener maldición:";
                val2 = _buffText[4][m_DebuffIdx];
                break;
            case TotalMMManager.LanguageOfGame.Portugal:
                val1 = "Obter uma arma lendária\nSer amaldiçoado:";
                val2 = _buffText[5][m_DebuffIdx];
                break;
            case TotalMMManager.LanguageOfGame.Germany:
                val1 = "Erhalte eine legendäre Waffe\nWerde verflucht:";
                val2 = _buffText[6][m_DebuffIdx];
                break;
            case TotalMMManager.LanguageOfGame.France:
                val1 = "Obtenez une arme légendaire\nGet Cursed:";
                val2 = _buffText[7][m_DebuffIdx];
                break;
            case TotalMMManager.LanguageOfGame.SouthKorea:
                val1 = "강력한 무기 획득 시\n얻게 되는 저주:";
                val2 = _buffText[8][m_DebuffIdx];
                break;
            default:
                break;
        }
        // Overwrites the first line of the serialized dialogue node itself, so the text shown is
        // the one written by the latest call.
        m_ResultNode.Dialogue[0] = val1 + val2;
    }

    /// <summary>
    /// 当NPC开始活动状态时
    /// </summary>
    public override void ActiveNPC()
    {
        base.ActiveNPC();
        // A completed seller, for example one restored from a save, stays non-interactive and
        // starts no sound or listeners.
        if (m_CompleteThisTime)
        {
            CanInteract = false;
            return;
        }
        m_SpawnedLoopSFX = AudioManager.PlaySoundEffectWithOverride(m_CarLoopSFX, transform.position);
        EventCenter.GetInstance().AddEventListener<List<ReceiveValueClass>>("NPCWeaponSellerCheckIfWeaponExist", NPCWeaponSellerCheckIfWeaponExist);
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("NPCWeaponSellerGetWeapon", NPCWeaponSellerGetWeapon);
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("NPCWeaponSellerCloseShop", NPCWeaponSellerCloseShop);
        CanInteract = true;
    }


    /// <summary>
    /// 当NPC结束活动状态时
    /// </summary>
    public override void InactiveNPC()
    {
        base.InactiveNPC();
        // Once complete, NPCWeaponSellerCloseShop has already removed the listeners, and ActiveNPC
        // never added them.
        if (m_CompleteThisTime)
        {
            return;
        }
        EventCenter.GetInstance().RemoveEventListener<List<ReceiveValueClass>>("NPCWeaponSellerCheckIfWeaponExist", NPCWeaponSellerCheckIfWeaponExist);
        EventCenter.GetInstance().RemoveEventListener<List<EventValueClass>>("NPCWeaponSellerGetWeapon", NPCWeaponSellerGetWeapon);
        EventCenter.GetInstance().RemoveEventListener<List<EventValueClass>>("NPCWeaponSellerCloseShop", NPCWeaponSellerCloseShop);
        if (m_SpawnedLoopSFX)
        {
            m_SpawnedLoopSFX.StopAndDespawnSFX();
        }
    }


    /// <summary>
    /// NPC检测是否有武器可以进行装载
    /// </summary>
    /// <param name="_val"></param>
    protected void NPCWeaponSellerCheckIfWeaponExist(List<ReceiveValueClass> _val)
    {
        Debug.Log("<color=green>需要修改装等</color>");
        // Prepares the loot manager with boss-room quality before asking it for a weapon ID; the
        // chosen ID is then banned from further gear drops and kept in m_WeaponID for
        // NPCWeaponSellerGetWeapon.
        LootManager.LootMngIns.PrepareWorkBeforeDropLoot(LootManager.DROP_QUALITY_TYPE.BOSS_ROOM, true, false);
        m_WeaponID = LootManager.LootMngIns.DecideEquipmentIDFromTheGenre(LootManager.LimitTypeOfGearDrop.Weapon);
        LootManager.LootMngIns.BanGearDropPermission(m_WeaponID);
        // An ID of 0 means no weapon was found; the bool is matched as "True" or "False" against
        // each branch's Value, and every matching branch is finished.
        bool TrueOrFalse = m_WeaponID != 0;
        for (int i = 0; i < _val.Count; ++i)
        {
            if (_val[i].Value.Equals(TrueOrFalse.ToString()))
            {
                ReceiveFromCode.FinishThisNode(_val, i);
            }
        }
    }


    protected int m_WeaponID;


    protected void NPCWeaponSellerGetWeapon(List<EventValueClass> _val)
    {
        // Refreshes the result text before the dialogue shows it.
        OnLangChange();
        // 生成装备
        var res = MainLevelScene.Instance.GenerateEquipmentByID(m_WeaponID);
        // Only a successfully generated item is sent to the machine lab UI and hidden; the debuff
        // below is applied whether or not one was made.
        if (res)
        {
            // 发送装备到机械台
            MachineLabUI.Instance.AddRecycledEquipment(res, true);
            res.BeHidden(1);
        }
        m_SpawnedLoopSFX.StopAndDespawnSFX();
        // Instantiates the chosen debuff for the player, attaches it and runs its equip step, in
        // the same order NPCCurseBox uses for its curse.
        BasicPassiveAbility PAbInstance = m_DebuffAbilities[m_DebuffIdx].InstanPAb(MainLevelScene.PlayerSc);
        PAbInstance.AttachToOwner(true);
        PAbInstance.OnEquipedFunc();
        // 触发诅咒来源询问
        MainLevelScene.PlayerSc.TriggerOnGetCurse();
        LittleMapManager.ChangeMapIcon(RelativeDungRoom.URPortal.LinkedRoom, LittleMapManager.RoomIconType.UnderRoom_Complete, LittleMapManager.ActionType.Add);
    }


    /// <summary>
    /// NPC关闭当前商店
    /// </summary>
    /// <param name="_val"></param>
    protected void NPCWeaponSellerCloseShop(List<EventValueClass> _val)
    {
        MyAnimator.SetTrigger("GotWeapon");
        m_Banner.SetTrigger("GotWeapon");
        foreach (var item in m_Boxs)
        {
            item.SetTrigger("GotWeapon");
        }
        // The completion flag is set here rather than when the weapon is given, so the save and
        // the Active/Inactive checks see the seller as done only after the shop is closed.
        m_CompleteThisTime = true;
        EventCenter.GetInstance().RemoveEventListener<List<ReceiveValueClass>>("NPCWeaponSellerCheckIfWeaponExist", NPCWeaponSellerCheckIfWeaponExist);
        EventCenter.GetInstance().RemoveEventListener<List<EventValueClass>>("NPCWeaponSellerGetWeapon", NPCWeaponSellerGetWeapon);
        EventCenter.GetInstance().RemoveEventListener<List<EventValueClass>>("NPCWeaponSellerCloseShop", NPCWeaponSellerCloseShop);
        CanInteract = false;
    }

    public class NPCWeaponSellerSaveData
    {
        #region 变量定义
        public bool CompleteThisTime;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_data"></param>
        public NPCWeaponSellerSaveData(NPCWeaponSeller _data)
        {
            // A null or destroyed NPC leaves CompleteThisTime false.
            if (!_data)
            {
                return;
            }

            CompleteThisTime = _data.m_CompleteThisTime;
        }
    }
}
