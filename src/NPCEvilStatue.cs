/*
 * Runs a one-time bargain NPC that grants a randomly chosen talent together with a randomly chosen
 * curse. On spawn it draws both choices and writes the localized offer text into a dialogue node.
 * While active it answers three dialogue-graph events: two pick a branch by matching
 * "True"/"False" strings, and one applies the bargain. The completion flag is saved and restored
 * midway. Event listeners and the looping sound are registered on activation and removed on
 * deactivation.
 */
using MMMobile;
using System.Collections.Generic;
using UnityEngine;

public class NPCEvilStatue : BasicNPC, IMidwaySaveable
{
    /// <summary>
    /// 随机抽取一个负面效果
    /// </summary>
    [SerializeField] protected BasicPassiveAbility[] m_RandomDebuffs;
    /// <summary>
    /// Set false on each spawn and true once the bargain is taken; it is saved midway and reported
    /// to the dialogue as "True" or "False".
    /// </summary>
    protected bool m_CompleteThisTime; 

    /// <summary>
    /// Dialogue node whose first line OnLangChange overwrites with the offer text.
    /// </summary>
    [SerializeField] protected GraphSpace.DialogueNode m_ResultPart;
    /// <summary>
    /// Index into both m_RandomDebuffs and the columns of _buffText; it is fixed at spawn, so the
    /// curse shown and the curse applied are the same entry.
    /// </summary>
    protected int m_SelectedDebuffIdxThisTime;

    /// <summary>
    /// Talent ID drawn at spawn and granted with a count of 1 when the bargain is taken.
    /// </summary>
    protected int m_SelectTalentID;

    [SerializeField] protected GameObject m_LoopSFX;
    /// <summary>
    /// Handle to the looping sound started in ActiveNPC, kept so InactiveNPC can stop it.
    /// </summary>
    protected SoundEffectObj m_CurLoopSFX;


    /// <summary>
    /// Rows are languages in the order OnLangChange reads them, row 0 to row 8. Columns are curse
    /// descriptions indexed by m_SelectedDebuffIdxThisTime, so the column order must follow
    /// m_RandomDebuffs, and that array can use at most five entries.
    /// </summary>
    private string[][] _buffText = new string[][]
    {
        new string[] { "结构值上限降低15%","移动速度降低20%", "装甲值上限降低15%", "损失蓝色货币100", "损失结构值70" },
        new string[] { "↓ 15%Max Structure", "↓ 20% MS", "↓ 15% Max Armour", "- 100 blue currency", "- 70  Structure" },
        new string[] { "最大構造値が15％減少", "移動速度が20％減少", "最大装甲値が15％減少", "青色通貨が100減少", "構造値が70減少" },
        new string[] { "↓ 15% Massima Struttura","↓ 20% MS", "↓ 15% Armatura Massima", "- 100 gettoni blu", "- 70 Struttura" },
        new string[] { "↓ 15% Estructura Máxima", "↓ 20% MS", "↓ 15% Armadura Máxima", "- 100 fichas azules", "- 70 Estructura" },
        new string[] { "↓ 15% da Estrutura Máxima", "↓ 20% da Velocidade Máxima", "↓ 15% da Armadura Máxima", "- 100 fichas azuis", "- 70 de Estrutura." },
        new string[] { "↓ 15% Max. Struktur", "↓ 20% Bew.-Ges.", "↓ 15% Max. Rüstung", "- 100 blaue Chips", "- 70 Struktur" },
        new string[] { "↓ 15 % de la Structure Max", "↓ 20 % VD", "↓ 15 % de l'Armure Max", "- 100 jetons bleus", "- 70 de Structure" },
        new string[] { "HP 상한 15% 감소","이동 속도 20% 저하", "방어구 상한 15% 감소", "블루 코인 100 손실", "HP 70 손실" },
    };


    #region SaveAble
    /// <summary>
    /// Packs only the completion flag for a midway save; ResetMidway reads the same type back.
    /// </summary>
    public override SaveDataContainer ExtractMidway()
    {
        return new SaveDataContainer(new NPCEvilStatueSaveData(this));
    }

    /// <summary>
    /// Adds nothing to the base restore; the flag is restored in ResetMidway.
    /// </summary>
    public override void RedoMidway(SaveDataContainer _container)
    {
        base.RedoMidway(_container);

    }

    public override void ResetMidway(SaveDataContainer _container)
    {
        base.ResetMidway(_container);

        // Unboxing must use NPCEvilStatueSaveData, the type that ExtractMidway stored.
        NPCEvilStatueSaveData data = _container.Unbox<NPCEvilStatueSaveData>();

        m_CompleteThisTime = data.CompleteThisTime;
    }

    public class NPCEvilStatueSaveData
    {
        public bool CompleteThisTime;

        public NPCEvilStatueSaveData(NPCEvilStatue _data)
        {
            // Relies on the implicit bool conversion of the NPC reference; when it is false, the
            // flag keeps its default of false.
            if (_data == false)
                return;

            CompleteThisTime = _data.m_CompleteThisTime;
        }
    }

    #endregion


    protected override void OnSpawned()
    {
        base.OnSpawned();

        // Cleared on every spawn, so a reused instance starts the bargain fresh until ResetMidway
        // restores a saved value.
        m_CompleteThisTime = false;

        // Integer Random.Range excludes the maximum, so with three debuffs the index is 0, 1 or 2.
        m_SelectedDebuffIdxThisTime = Random.Range(0, m_RandomDebuffs.Length);

        // The loot manager is prepared before the talent ID is drawn from the random pool. The ID
        // is kept until NPCEvilStatueGetAbility grants it.
        LootManager.LootMngIns.PrepareWorkBeforeDropLoot(LootManager.DROP_QUALITY_TYPE.ALL_QUALITY,  true, true);
        m_SelectTalentID = LootManager.LootMngIns.DecidePAbIDFromTheGenre(TalentPAbPoolManager.ClassOfPAbPool.RandomPool);

        // Builds the offer text only after the debuff index is drawn; building it earlier would
        // show a stale curse.
        OnLangChange();

        // Paired with the removal in OnDespawned, so each spawn adds one handler and the text
        // follows later language switches.
        UITextManager.Instance.OnLangChangeEvent += OnLangChange;

    }

    protected override void OnDespawned()
    {
        base.OnDespawned();

        UITextManager.Instance.OnLangChangeEvent -= OnLangChange;
    }

    /// <summary>
    /// Picks the prefix and the curse label for the current language, then appends the chosen curse
    /// description from the matching _buffText row. For example, English with index 1 gives "Get
    /// advanced\n", then "Get Cursed: ", then row 1's entry at index 1. A language not listed
    /// leaves both parts empty, so Dialogue[0] becomes an empty string.
    /// </summary>
    protected void OnLangChange()
    {
        string first = "";
        string second = "";
        switch (TotalMMManager.TotalMMMng.GameLanguage)
        {
            case TotalMMManager.LanguageOfGame.Chinese:
                first = "获得进阶改造\n";
                second = "获得诅咒：";
                second += _buffText[0][m_SelectedDebuffIdxThisTime];
                break;
            case TotalMMManager.LanguageOfGame.English:
                first = "Get advanced\n";
                second = "Get Cursed: ";
                second += _buffText[1][m_SelectedDebuffIdxThisTime];
                break;
            case TotalMMManager.LanguageOfGame.Japanese:
                first = "上級改造入手\n";
                second = "呪われろ：";
                second += _buffText[2][m_SelectedDebuffIdxThisTime];
                break;
            case TotalMMManager.LanguageOfGame.Italy:
                first = "Ottieni un Miglioramento Avanzato\n";
                second = "Ottieni una Maledizione:";
                second += _buffText[3][m_SelectedDebuffIdxThisTime];
                break;
            case TotalMMManager.LanguageOfGame.Spain:
                first = "Obtener una Mejora Avanzada\n";
                second = "Recibir una maldición:";
                second += _buffText[4][m_SelectedDebuffIdxThisTime];
                break;
            case TotalMMManager.LanguageOfGame.Portugal:
                first = "Obtenha um Aprimoramento Avançado\n";
                second = "Obtenha uma Maldição:";
                second += _buffText[5][m_SelectedDebuffIdxThisTime];
                break;
            case TotalMMManager.LanguageOfGame.Germany:
                first = "Erhalte eine fortgeschrittene Verbesserung\n";
                second = "nWerde verflucht:";
                second += _buffText[6][m_SelectedDebuffIdxThisTime];
                break;
            case TotalMMManager.LanguageOfGame.France:
                first = "Gagnez une Amélioration avancée\n";
                second = "Get Cursed:";
                second += _buffText[7][m_SelectedDebuffIdxThisTime];
                break;
            case TotalMMManager.LanguageOfGame.SouthKorea:
                first = "고급 개조 시\n";
                second = "얻게 되는 저주:";
                second += _buffText[8][m_SelectedDebuffIdxThisTime];
                break;
        }

        m_ResultPart.Dialogue[0] = first + second;

    }

    public override void ActiveNPC()
    {
        base.ActiveNPC();

        // Handlers are found by these exact names; InactiveNPC must pass the same names and
        // delegates for removal to work.
        PlayTextSupport.EventCenter.GetInstance().AddEventListener<List<ReceiveValueClass>>("NPCEvilStatueCheckIfAdvTalentFull", NPCEvilStatueCheckIfAdvTalentFull);
        PlayTextSupport.EventCenter.GetInstance().AddEventListener<List<ReceiveValueClass>>("NPCEvilStatueCheckCompleteThisTime", NPCEvilStatueCheckCompleteThisTime);
        PlayTextSupport.EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("NPCEvilStatueGetAbility", NPCEvilStatueGetAbility);

        // The loop sound lasts only for the active period and is stopped in InactiveNPC.
        m_CurLoopSFX = AudioManager.PlaySoundEffectWithOverride(m_LoopSFX, transform.position);

    }
    public override void InactiveNPC()
    {
        base.InactiveNPC();

        PlayTextSupport.EventCenter.GetInstance().RemoveEventListener<List<ReceiveValueClass>>("NPCEvilStatueCheckIfAdvTalentFull", NPCEvilStatueCheckIfAdvTalentFull);
        PlayTextSupport.EventCenter.GetInstance().RemoveEventListener<List<ReceiveValueClass>>("NPCEvilStatueCheckCompleteThisTime", NPCEvilStatueCheckCompleteThisTime);
        PlayTextSupport.EventCenter.GetInstance().RemoveEventListener<List<EventValueClass>>("NPCEvilStatueGetAbility", NPCEvilStatueGetAbility);


        // The bool check skips the stop when the handle is missing.
        if (m_CurLoopSFX)
        {
            m_CurLoopSFX.StopAndDespawnSFX();
        }
    }


    /// <summary>
    /// Finishes every dialogue option whose value matches the flag's text, "True" or "False". With
    /// the flag false, an option valued "False" is finished and one valued "True" is not; options
    /// matching neither are left alone.
    /// </summary>
    protected void NPCEvilStatueCheckCompleteThisTime(List<ReceiveValueClass> _val)
    {
        for (int i = 0; i < _val.Count; ++i)
        {
            if (_val[i].Value.Equals(m_CompleteThisTime.ToString()))
            {
                GraphSpace.ReceiveFromCode.FinishThisNode(_val, i);
            }
        }
    }

    protected void NPCEvilStatueGetAbility(List<EventValueClass> _val)
    {
        // Rebuilds the offer text from the current language and stored index before the rewards
        // are applied.
        OnLangChange();

        //选择一个随机词条
        BasicPassiveAbility reward = m_RandomDebuffs[m_SelectedDebuffIdxThisTime].InstanPAb(MainLevelScene.PlayerSc);
        // The curse taken from m_RandomDebuffs at the stored index is instanced for the player,
        // then attached and equipped, in that order.
        reward.AttachToOwner(true);
        reward.OnEquipedFunc();

        // Fires the player's curse notification after the curse is already equipped.
        MainLevelScene.PlayerSc.TriggerOnGetCurse();

        // Wraps the single talent as a map from ID to count 1, the form ActiveRandomTalent takes.
        var dict = new Dictionary<int, int>
        {
            { m_SelectTalentID, 1}
        };

        MachineLabUI.Instance.TalentPoolManager.ActiveRandomTalent( dict);

        // Sets the flag and the room's minimap icon together, so both the dialogue check and the
        // map report the bargain as done.
        m_CompleteThisTime = true;
        LittleMapManager.ChangeMapIcon(RelativeDungRoom.URPortal.LinkedRoom, LittleMapManager.RoomIconType.UnderRoom_Complete, LittleMapManager.ActionType.Add);

    }

    protected void NPCEvilStatueCheckIfAdvTalentFull(List<ReceiveValueClass> _val)
    {
        for (int i = 0; i < _val.Count; ++i)
        {
            // Uses the same "True"/"False" matching as NPCEvilStatueCheckCompleteThisTime, based
            // on whether the random talent pool is full.
            if (_val[i].Value.Equals(MachineLabUI.Instance.TalentPoolManager.IfRandomTalentFull.ToString()))
            {
                GraphSpace.ReceiveFromCode.FinishThisNode(_val, i);
            }
        }
    }
}
