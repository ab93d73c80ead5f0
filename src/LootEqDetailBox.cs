/*
 * Shows how a loot item's stats differ from another item of the same kind by writing a signed
 * difference and a colour into a fixed list of UI Text slots. The item being shown is held in one
 * of four data fields (weapon, armour, engine, core). The matching Compare method is called after
 * that field is set, with the other item as its argument. Each Compare method first turns every
 * slot on, then subtracts the argument's value from the held value for each stat, showing a gain
 * in green, a loss in red and no change as yellow "--". Which direction counts as a gain, and
 * which slot each stat uses, is fixed separately for each stat.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LootEqDetailBox : EquipmentDetailTextBox {
	/// <summary>
	/// Slots the Compare methods write into, by fixed index. Weapons use slots 0 to 6, so the list
	/// needs at least seven entries for them. Armour and engines use 0 to 3, and cores use 0 to 2.
	/// A shorter list makes the indexing throw ArgumentOutOfRangeException.
	/// </summary>
	[Tooltip("数据比较框")]
	public List<Text> CompareTextList;

	/// <summary>
	/// Left side of every subtraction in CompareWeaponProperty, so it must be set before that call
	/// or the first read throws NullReferenceException.
	/// </summary>
	public WeaponDataForUI MyWeaponData;

	/// <summary>
	/// Each of these data fields is read only by its own Compare method, in the same role as
	/// MyWeaponData.
	/// </summary>
	public ArmorDataForUI MyArmorData;

	public EngineDataForUI MyEngineData;

	public CoreDataForUI MyCoreData;

	/// <summary>
	/// Switches every slot on or off together, however many slots the current Compare method fills;
	/// each Compare method calls it with true before writing.
	/// </summary>
	public void ShowCompareText(bool b) {
		for (int i = 0; i < this.CompareTextList.Count; i++) {
			this.CompareTextList[i].gameObject.SetActive(b);
		}
	}

	/// <summary>
	/// Writes seven weapon stats into slots 0 to 6, in the order Mass, MaxDmg, AtkSpd, CritChance,
	/// HeatIncr, HeatTime, RotateSpeed, which is not the slot order.
	/// </summary>
	public void CompareWeaponProperty(WeaponDataForUI data) {
		this.ShowCompareText(true);
		// Mass is an integer here and is shown divided by 100 to two decimals; for example, 1250
		// against 1000 gives 250 and "+2.50" in red, because the heavier item counts as worse.
		int num = Mathf.Abs(this.MyWeaponData.Mass - data.Mass);
		if (this.MyWeaponData.Mass - data.Mass > 0) {
			this.CompareTextList[0].color = Color.red;
			this.CompareTextList[0].text = "+" + (num / 100f).ToString("F2");
		} else if (this.MyWeaponData.Mass - data.Mass < 0) {
			this.CompareTextList[0].color = Color.green;
			this.CompareTextList[0].text = "-" + (num / 100f).ToString("F2");
		} else if (this.MyWeaponData.Mass - data.Mass == 0) {
			this.CompareTextList[0].color = Color.yellow;
			this.CompareTextList[0].text = "--";
		}
		// Higher damage is green. A gain is printed to one decimal and a loss with default float
		// formatting; for example, 12.5 against 10 gives "+2.5".
		float num2 = Mathf.Abs(this.MyWeaponData.MaxDmg - data.MaxDmg);
		if (this.MyWeaponData.MaxDmg - data.MaxDmg > 0f) {
			this.CompareTextList[1].color = Color.green;
			this.CompareTextList[1].text = "+" + num2.ToString("F1");
		} else if (this.MyWeaponData.MaxDmg - data.MaxDmg < 0f) {
			this.CompareTextList[1].color = Color.red;
			this.CompareTextList[1].text = "-" + num2.ToString();
		} else if (this.MyWeaponData.MaxDmg - data.MaxDmg == 0f) {
			this.CompareTextList[1].color = Color.yellow;
			this.CompareTextList[1].text = "--";
		}
		// The test is reversed here: a smaller AtkSpd than the argument's is green with "+" and a
		// larger one red with "-", so the sign marks gain or loss rather than the raw difference.
		// For example, 0.8 against 1.0 gives "+0.2" in green.
		float num3 = Mathf.Abs(this.MyWeaponData.AtkSpd - data.AtkSpd);
		if (this.MyWeaponData.AtkSpd - data.AtkSpd < 0f) {
			this.CompareTextList[6].color = Color.green;
			this.CompareTextList[6].text = "+" + num3.ToString("F1");
		} else if (this.MyWeaponData.AtkSpd - data.AtkSpd > 0f) {
			this.CompareTextList[6].color = Color.red;
			this.CompareTextList[6].text = "-" + num3.ToString();
		} else if (this.MyWeaponData.AtkSpd - data.AtkSpd == 0f) {
			this.CompareTextList[6].color = Color.yellow;
			this.CompareTextList[6].text = "--";
		}
		// CritChance is a fraction shown as a percentage: 0.15 against 0.10 gives a difference
		// near 0.05, printed after multiplying by 100 with default float formatting.
		float num4 = Mathf.Abs(this.MyWeaponData.CritChance - data.CritChance);
		if (this.MyWeaponData.CritChance - data.CritChance > 0f) {
			this.CompareTextList[3].color = Color.green;
			this.CompareTextList[3].text = "+" + (num4 * 100f).ToString() + "%";
		} else if (this.MyWeaponData.CritChance - data.CritChance < 0f) {
			this.CompareTextList[3].color = Color.red;
			this.CompareTextList[3].text = "-" + (num4 * 100f).ToString() + "%";
		} else if (this.MyWeaponData.CritChance - data.CritChance == 0f) {
			this.CompareTextList[3].color = Color.yellow;
			this.CompareTextList[3].text = "--";
		}
		// Lower heat increase is the gain, so a smaller value is green with "+".
		float num5 = Mathf.Abs(this.MyWeaponData.HeatIncr - data.HeatIncr);
		if (this.MyWeaponData.HeatIncr - data.HeatIncr < 0f) {
			this.CompareTextList[4].color = Color.green;
			this.CompareTextList[4].text = "+" + num5.ToString("F2");
		} else if (this.MyWeaponData.HeatIncr - data.HeatIncr > 0f) {
			this.CompareTextList[4].color = Color.red;
			this.CompareTextList[4].text = "-" + num5.ToString("F2");
		} else if (this.MyWeaponData.HeatIncr - data.HeatIncr == 0f) {
			this.CompareTextList[4].color = Color.yellow;
			this.CompareTextList[4].text = "--";
		}
		// A smaller HeatTime is green but prefixed "-", so in this slot the sign follows the raw
		// difference; for example, 1.5 against 2.0 gives "-0.50" in green.
		float num6 = Mathf.Abs(this.MyWeaponData.HeatTime - data.HeatTime);
		if (this.MyWeaponData.HeatTime - data.HeatTime < 0f) {
			this.CompareTextList[2].color = Color.green;
			this.CompareTextList[2].text = "-" + num6.ToString("F2");
		} else if (this.MyWeaponData.HeatTime - data.HeatTime > 0f) {
			this.CompareTextList[2].color = Color.red;
			this.CompareTextList[2].text = "+" + num6.ToString("F2");
		} else if (this.MyWeaponData.HeatTime - data.HeatTime == 0f) {
			this.CompareTextList[2].color = Color.yellow;
			this.CompareTextList[2].text = "--";
		}
		// Higher rotation speed is the gain, printed to two decimals.
		float num7 = Mathf.Abs(this.MyWeaponData.RotateSpeed - data.RotateSpeed);
		if (this.MyWeaponData.RotateSpeed - data.RotateSpeed > 0f) {
			this.CompareTextList[5].color = Color.green;
			this.CompareTextList[5].text = "+" + num7.ToString("F2");
		} else if (this.MyWeaponData.RotateSpeed - data.RotateSpeed < 0f) {
			this.CompareTextList[5].color = Color.red;
			this.CompareTextList[5].text = "-" + num7.ToString("F2");
		} else if (this.MyWeaponData.RotateSpeed - data.RotateSpeed == 0f) {
			this.CompareTextList[5].color = Color.yellow;
			this.CompareTextList[5].text = "--";
		}
	}

	/// <summary>
	/// Writes four armour stats into slots 0 to 3 and needs MyArmorData set beforehand.
	/// </summary>
	public void CompareArmorProperty(ArmorDataForUI data) {
		this.ShowCompareText(true);
		// As for weapons, heavier is red and the value is divided by 100, but printed with default
		// formatting instead of two decimals.
		float num = Mathf.Abs(this.MyArmorData.Mass - data.Mass);
		if (this.MyArmorData.Mass - data.Mass > 0) {
			this.CompareTextList[0].color = Color.red;
			this.CompareTextList[0].text = "+" + (num / 100f).ToString();
		} else if (this.MyArmorData.Mass - data.Mass < 0) {
			this.CompareTextList[0].color = Color.green;
			this.CompareTextList[0].text = "-" + (num / 100f).ToString();
		} else if (this.MyArmorData.Mass - data.Mass == 0) {
			this.CompareTextList[0].color = Color.yellow;
			this.CompareTextList[0].text = "--";
		}
		// VoidDamageRate is a fraction; the difference is multiplied by 100 and shown with "%",
		// with a higher rate in green.
		float num2 = Mathf.Abs(this.MyArmorData.VoidDamageRate - data.VoidDamageRate);
		if (this.MyArmorData.VoidDamageRate - data.VoidDamageRate > 0f) {
			this.CompareTextList[1].color = Color.green;
			this.CompareTextList[1].text = "+" + (num2 * 100f).ToString() + "%";
		} else if (this.MyArmorData.VoidDamageRate - data.VoidDamageRate < 0f) {
			this.CompareTextList[1].color = Color.red;
			this.CompareTextList[1].text = "-" + (num2 * 100f).ToString() + "%";
		} else if (this.MyArmorData.VoidDamageRate - data.VoidDamageRate == 0f) {
			this.CompareTextList[1].color = Color.yellow;
			this.CompareTextList[1].text = "--";
		}
		// The shield difference is an integer, so testing num3 == 0 for the equal case matches a
		// zero difference exactly.
		int num3 = Mathf.Abs(this.MyArmorData.MaxSieldValue - data.MaxSieldValue);
		if (this.MyArmorData.MaxSieldValue - data.MaxSieldValue > 0) {
			this.CompareTextList[2].color = Color.green;
			this.CompareTextList[2].text = "+" + num3.ToString();
		} else if (this.MyArmorData.MaxSieldValue - data.MaxSieldValue < 0) {
			this.CompareTextList[2].color = Color.red;
			this.CompareTextList[2].text = "-" + num3.ToString();
		} else if (num3 == 0) {
			this.CompareTextList[2].color = Color.yellow;
			this.CompareTextList[2].text = "--";
		}
		// Higher maximum structure is green, with whole-number output.
		int num4 = Mathf.Abs(this.MyArmorData.MaxStructValue - data.MaxStructValue);
		if (this.MyArmorData.MaxStructValue - data.MaxStructValue > 0) {
			this.CompareTextList[3].color = Color.green;
			this.CompareTextList[3].text = "+" + num4.ToString();
		} else if (this.MyArmorData.MaxStructValue - data.MaxStructValue < 0) {
			this.CompareTextList[3].color = Color.red;
			this.CompareTextList[3].text = "-" + num4.ToString();
		} else if (num4 == 0) {
			this.CompareTextList[3].color = Color.yellow;
			this.CompareTextList[3].text = "--";
		}
	}

	/// <summary>
	/// Writes four engine stats into slots 0 to 3 and needs MyEngineData set beforehand.
	/// </summary>
	public void CompareEngineProperty(EngineDataForUI data) {
		this.ShowCompareText(true);
		float num = Mathf.Abs(this.MyEngineData.Mass - data.Mass);
		if (this.MyEngineData.Mass - data.Mass > 0) {
			this.CompareTextList[0].color = Color.red;
			this.CompareTextList[0].text = "+" + (num / 100f).ToString();
		} else if (this.MyEngineData.Mass - data.Mass < 0) {
			this.CompareTextList[0].color = Color.green;
			this.CompareTextList[0].text = "-" + (num / 100f).ToString();
		} else if (num == 0f) {
			this.CompareTextList[0].color = Color.yellow;
			this.CompareTextList[0].text = "--";
		}
		// Unlike Mass, more carry weight is green. It is also divided by 100; for example, 5000
		// against 4000 gives "+10".
		float num2 = Mathf.Abs(this.MyEngineData.CarryWeight - data.CarryWeight);
		if (this.MyEngineData.CarryWeight - data.CarryWeight > 0) {
			this.CompareTextList[1].color = Color.green;
			this.CompareTextList[1].text = "+" + (num2 / 100f).ToString();
		} else if (this.MyEngineData.CarryWeight - data.CarryWeight < 0) {
			this.CompareTextList[1].color = Color.red;
			this.CompareTextList[1].text = "-" + (num2 / 100f).ToString();
		} else if (num2 == 0f) {
			this.CompareTextList[1].color = Color.yellow;
			this.CompareTextList[1].text = "--";
		}
		// Higher maximum speed is green, printed to two decimals.
		float num3 = Mathf.Abs(this.MyEngineData.MaxSpeed - data.MaxSpeed);
		if (this.MyEngineData.MaxSpeed - data.MaxSpeed > 0f) {
			this.CompareTextList[2].color = Color.green;
			this.CompareTextList[2].text = "+" + num3.ToString("F2");
		} else if (this.MyEngineData.MaxSpeed - data.MaxSpeed < 0f) {
			this.CompareTextList[2].color = Color.red;
			this.CompareTextList[2].text = "-" + num3.ToString("F2");
		} else if (num3 == 0f) {
			this.CompareTextList[2].color = Color.yellow;
			this.CompareTextList[2].text = "--";
		}
		float num4 = Mathf.Abs(this.MyEngineData.MinSpeed - data.MinSpeed);
		// The tests come in the opposite order to the other stats, but the result is the same: a
		// higher MinSpeed is green with "+".
		if (this.MyEngineData.MinSpeed - data.MinSpeed < 0f) {
			this.CompareTextList[3].color = Color.red;
			this.CompareTextList[3].text = "-" + num4.ToString("F2");
		} else if (this.MyEngineData.MinSpeed - data.MinSpeed > 0f) {
			this.CompareTextList[3].color = Color.green;
			this.CompareTextList[3].text = "+" + num4.ToString("F2");
		} else if (num4 == 0f) {
			this.CompareTextList[3].color = Color.yellow;
			this.CompareTextList[3].text = "--";
		}
	}

	/// <summary>
	/// Writes three core stats into slots 0 to 2 and needs MyCoreData set beforehand.
	/// </summary>
	public void CompareCoreProperty(CoreDataForUI data) {
		this.ShowCompareText(true);
		float num = Mathf.Abs(this.MyCoreData.Mass - data.Mass);
		if (this.MyCoreData.Mass - data.Mass > 0) {
			this.CompareTextList[0].color = Color.red;
			this.CompareTextList[0].text = "+" + (num / 100f).ToString();
		} else if (this.MyCoreData.Mass - data.Mass < 0) {
			this.CompareTextList[0].color = Color.green;
			this.CompareTextList[0].text = "-" + (num / 100f).ToString();
		} else if (num == 0f) {
			this.CompareTextList[0].color = Color.yellow;
			this.CompareTextList[0].text = "--";
		}
		// Higher ElecLimDelta is green, printed with default float formatting and no scaling.
		float num2 = Mathf.Abs(this.MyCoreData.ElecLimDelta - data.ElecLimDelta);
		if (this.MyCoreData.ElecLimDelta - data.ElecLimDelta > 0f) {
			this.CompareTextList[1].color = Color.green;
			this.CompareTextList[1].text = "+" + num2.ToString();
		} else if (this.MyCoreData.ElecLimDelta - data.ElecLimDelta < 0f) {
			this.CompareTextList[1].color = Color.red;
			this.CompareTextList[1].text = "-" + num2.ToString();
		} else if (num2 == 0f) {
			this.CompareTextList[1].color = Color.yellow;
			this.CompareTextList[1].text = "--";
		}
		// Higher ElecRecover is green, formatted the same way as ElecLimDelta.
		float num3 = Mathf.Abs(this.MyCoreData.ElecRecover - data.ElecRecover);
		if (this.MyCoreData.ElecRecover - data.ElecRecover > 0f) {
			this.CompareTextList[2].color = Color.green;
			this.CompareTextList[2].text = "+" + num3.ToString();
		} else if (this.MyCoreData.ElecRecover - data.ElecRecover < 0f) {
			this.CompareTextList[2].color = Color.red;
			this.CompareTextList[2].text = "-" + num3.ToString();
		} else if (num3 == 0f) {
			this.CompareTextList[2].color = Color.yellow;
			this.CompareTextList[2].text = "--";
		}
	}

	/// <summary>
	/// Starts as an empty list when the component is created.
	/// </summary>
	protected List<string> StrDataList = new List<string>();
}
