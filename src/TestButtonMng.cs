/*
 * Drives a debug panel for the main level. Sliders change difficulty and enemy stat parameters
 * through LevelAdjuster and echo the values in labels, and a toggle shows enemy details on HP
 * bars. Buttons heal or hurt the player, grant currencies and gear, clear the current room or kill
 * its enemies, teleport to the boss or merchant room, spawn a chosen enemy and switch enemy
 * behaviour. InitTestButtonMng must be called with the player before the player-based buttons are
 * used, since it stores the player and fills the enemy dropdown whose option indices match
 * toTestEnemyIDList.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestButtonMng : MonoBehaviour
{
	[Tooltip("当前版本号")]
	[SerializeField]
	protected Text m_Lab_Ver;

	/// <summary>
	/// Parallel to the dropdown options: entry i is the enemy ID shown as option i.
	/// </summary>
	protected List<int> toTestEnemyIDList = new List<int>();
	public Dropdown SpawnEnemyDropDown;


	/// <summary>
	/// Last behaviour state applied to enemies; starts true and flips on each
	/// Test_ToggleAllEnemyBehav call.
	/// </summary>
	protected bool ToggleEnemyBehavFlag = true;


	[Header("")]
	[Tooltip("")]
	public Text Lab_HardLevel;
	[Tooltip("")]
	public Text Lab_ShieldLevel;
	[Tooltip("")]
	public Text Lab_StructLevel;
	[Tooltip("")]
	public Text Lab_MoveSpd;
	[Tooltip("")]
	public Text Lab_Dmg;

	[Header("")]
	[Tooltip("")]
	public Slider Slider_HardLevel;
	[Tooltip("")]
	public Slider Slider_Shield;
	[Tooltip("")]
	public Slider Slider_Struct;
	[Tooltip("")]
	public Slider Slider_Dmg;
	[Tooltip("")]
	public Slider Slider_MoveSpd;
	[Tooltip("")]
	public Toggle DetailToggle;

	[Tooltip("")]
	public InputField AdditRandomTalentField;
	[Tooltip("")]
	public Button Btn_AddRandomTalent;
	void Start()
	{
		Slider_HardLevel.onValueChanged.AddListener(this.Test_UpateHardLevel);
		Slider_Shield.onValueChanged.AddListener(this.Test_UpdateShieldParam);
		Slider_Struct.onValueChanged.AddListener(this.Test_UpdateStructParam);
		Slider_Dmg.onValueChanged.AddListener(this.Test_UpdateDmgParam);
		Slider_MoveSpd.onValueChanged.AddListener(this.Test_UpdateMoveSpdParam);
		DetailToggle.onValueChanged.AddListener(this.Test_ToggleEnemyDetail);
		Btn_AddRandomTalent.onClick.AddListener(delegate ()
		{
			// int.Parse throws on empty or non-numeric text, so the field must hold a whole
			// number.
			MainLevelScene.Instance.AddRandomTalent(int.Parse(AdditRandomTalentField.text));
		});
	}

	protected Player PlayerSc;
	protected GameObject PlayerObj;

	/// <summary>
	/// Must run before any Test_ method that uses PlayerSc or PlayerObj.
	/// </summary>
	public void InitTestButtonMng(Player p)
	{
		PlayerSc = p;
		PlayerObj = PlayerSc.gameObject;

		InitSpawnEnemyDD();
	}

	protected void InitSpawnEnemyDD()
	{
		SpawnEnemyDropDown.ClearOptions();
		EnemyDataDetail ed;
		string name = "";
		List<string> nameList = new List<string>();
		// The ID list is cleared along with the options so both are rebuilt together.
		toTestEnemyIDList.Clear();
		foreach(var item in MMDungeonGenerator.MMDGIns.EnemyPrefabDict)
        {
			int id = item.Key;
			// Enemy IDs 1001–1002, 2001–2002 and 3101–3104 are left out of the dropdown.
			if((id >= 1001 && id <= 1002)
				|| (id >= 2001 && id <= 2002)
				|| (id >= 3101 && id <= 3104))
            {
				continue;
            }

			ed = EnemyData.GetEnemyDataByID(item.Key);
			// Only data with a non-zero ID is added, and the name and ID are added together so
			// both lists stay the same length.
			if(ed.ID != 0)
            {
				name = ed.Name;
				nameList.Add(name);
				toTestEnemyIDList.Add(item.Key);
            }
			
        }
		SpawnEnemyDropDown.AddOptions(nameList);
	}

	//---------------------------------------
	public void Test_RecoverHP()
	{
		PlayerSc.BeHealed(PlayerSc, BasicAvatar.TypeOfDmgOrHeal.Normal, 300000);
	}
	public void Test_TogglePlayerUndead()
	{
        PlayerSc.AvaDeathLock = !PlayerSc.AvaDeathLock;
	}
	public void Test_HurtSelf()
	{
		PlayerSc.GetHittedJudgement(PlayerSc,
			BasicAvatar.TypeOfDmgOrHeal.Normal,
			30,
			PlayerObj.transform.position);
	}
    public void Test_SpawnAllGear()
    {
        foreach (var e in LootManager.LootMngIns.AllEquipmentDict)
        {
			// Only equipment whose key is also in AllEIDList is generated; each generated item is
			// added to the recycled equipment and hidden.
			if(LootManager.LootMngIns.AllEIDList.Contains(e.Key))
            {
				Equipment equip = MainLevelScene.Instance.GenerateEquipmentByID(e.Key);
                if (equip)
                {
					MachineLabUI.Instance.AddRecycledEquipment(equip, true);
					equip.BeHidden(1);
                }
            }
        }
    }

	public void Test_GetSM()
	{
		CurrencyMng.CurrencyMngIns.GetCurrency(CurrencyMng.TypeOfCurrency.SyntheticMetal, 1000);
	}
	public void Test_GetSD()
	{
		CurrencyMng.CurrencyMngIns.GetCurrency(CurrencyMng.TypeOfCurrency.SecrectData, 1000);
	}
	public void Test_GetHE()
    {
		CurrencyMng.CurrencyMngIns.GetCurrency(CurrencyMng.TypeOfCurrency.HammondEmblem, 500);
    }
	public void Test_ShowWholeMap()
	{
		UIManager.UIMInstance.LMapManager.ShowWholeMap();
	}
	public void Test_RecoverElec()
	{
		// Restores one tenth of the current electricity maximum, for example 20 when the maximum
		// is 200.
		PlayerSc.RecoverElecOnce(PlayerSc.CurElecMaxLim*0.1f);
	}
	public void Test_AddAAbStr()
	{
		// Each press shifts the global strength delta by 30 and then reapplies it through
		// EffectOnAAbStrength.
		PlayerSc.GlobalAAbStrengthDeltaV+=30;
		PlayerSc.EffectOnAAbStrength();
	}
	public void Test_ReduAAbStr()
	{
		PlayerSc.GlobalAAbStrengthDeltaV -= 30;
		PlayerSc.EffectOnAAbStrength();
	}
	public void Test_CleanCurRoom()
	{
		// This and the other room-based actions do nothing while the player has no current room.
		if(PlayerSc.RelativeDungRoom)
		{
			PlayerSc.RelativeDungRoom.ClearThisRoom();
		}
	}
	public void Test_CleanCurEnemy()
	{
        if (PlayerSc.RelativeDungRoom)
        {
			PlayerSc.RelativeDungRoom.KillAllAliveEnemy();
        }
	}
	public void Test_JumpToBoss()
	{
        if (PlayerSc.RelativeDungRoom)
        {
			// Moves the player to the boss room's arrival point, then calls that room's enter
			// handler.
			PlayerSc.transform.position = MMDungeonGenerator.MMDGIns.CurBossRoom.PlayerArrivePos.position;
			MMDungeonGenerator.MMDGIns.CurBossRoom.OnPlayerEnterRoom();
		}
	}

	public void Test_SummonEnemy()
	{
		if (PlayerSc.RelativeDungRoom)
		{
			// Spawns at the current room's MyTPM position, using the dropdown value as an index
			// into toTestEnemyIDList.
			Enemy enemy = MainLevelScene.Instance.SpawnEnemyByID(this.toTestEnemyIDList[SpawnEnemyDropDown.value],PlayerSc.RelativeDungRoom.MyTPM.transform.position);
			if (enemy)
			{
				// The new enemy is readied and tied to the player's current room.
				enemy.ActiveAndGetReady();
				enemy.AssignEnemyRelatedRoom(PlayerSc.RelativeDungRoom);
			}
		}
	}
	public void Test_JumpToMerchant()
	{
        if (PlayerSc.RelativeDungRoom)
        {
			PlayerSc.transform.position = MMDungeonGenerator.MMDGIns.TheMerchantRoom.MyTPM.transform.position;
            MMDungeonGenerator.MMDGIns.TheMerchantRoom.OnPlayerEnterRoom();
        }
	}
	public void Test_ToggleAllEnemyBehav()
	{
        if (PlayerSc.RelativeDungRoom)
        {
			// The flag flips first, then every alive enemy in the room gets the new value, so all
			// share one state.
			ToggleEnemyBehavFlag = !ToggleEnemyBehavFlag;
			for (int i = 0; i < PlayerSc.RelativeDungRoom.CurRoomAliveEnemyList.Count; i++)
			{
				PlayerSc.RelativeDungRoom.CurRoomAliveEnemyList[i].ToggleExeBTMainPartPermission(ToggleEnemyBehavFlag, gameObject);
			}
		}
	}

	//-------------------------------------------------

	public void UpdateVer(string curVer)
	{
		m_Lab_Ver.text = "当前版本号 ： " + curVer;
    }

	public void Test_UpateHardLevel(float value)
    {
		// The slider value is rounded up, so 2.1 becomes difficulty 3, and the label shows the
		// same rounded number.
		LevelAdjuster.InsLevelAdjuster.ChangeHardLevel(Mathf.CeilToInt(value));
		Lab_HardLevel.text = "难度等级： " + Mathf.CeilToInt(value);
	}

	public void Test_UpdateShieldParam(float value)
    {
		LevelAdjuster.InsLevelAdjuster.ChangeShieldParam(value);
		Lab_ShieldLevel.text = "装甲： " + value;
	}

	public void Test_UpdateStructParam(float value)
    {
		LevelAdjuster.InsLevelAdjuster.ChangeStructParam(value);
		Lab_StructLevel.text = "结构： " + value;
	}

	public void Test_UpdateDmgParam(float value)
    {
		LevelAdjuster.InsLevelAdjuster.ChangeDmgParam(value);
		Lab_Dmg.text = "伤害： " + value;
	}

	public void Test_UpdateMoveSpdParam(float value)
    {
		LevelAdjuster.InsLevelAdjuster.ChangeMoveSpdParam(value);
		Lab_MoveSpd.text = "移速： " + value;
	}

	public void Test_ToggleEnemyDetail(bool flag)
    {
		// Only sets the flag on MainLevelScene; the HP bars read it from there.
		MainLevelScene.Instance.ShowEnemyDetailOnHpBar = flag;
    }

}
