/*
 * Fills the floating stat box of an equipment lying in the scene and compares it with the player's
 * equipped item. GetMainValues turns each equipment into a number array whose slot 0 is mass, with
 * the other slots depending on its type. AssignBoxData writes one slot per text and colours it
 * stronger, weaker or normal against the player's array.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 场景中装备头顶的简要数据框：显示该装备的名称与主要数值，并与玩家当前同类装备比较
/// </summary>
public class ESimpleDataInScene : MonoBehaviour
{
    [Tooltip("名称文本")]
    public Text NameText;
    [Tooltip("数值文本（依次为质量与该类装备的主要数值）")]
    public List<Text> ValueTextList = new List<Text>();

    public void AssignBoxData(Equipment sceneE, Equipment playerE)
    {
        if (NameText)
        {
            NameText.text = sceneE.EquipmentName;
        }
        float[] mine = GetMainValues(sceneE);
        float[] other = playerE ? GetMainValues(playerE) : null;
        for (int i = 0; i < ValueTextList.Count; i++)
        {
            if (ValueTextList[i] == null)
            {
                continue;
            }
            // Text slots beyond the array are hidden; for example, an engine gives 3 values, so a
            // fourth text is switched off.
            bool has = i < mine.Length;
            ValueTextList[i].gameObject.SetActive(has);
            if (!has)
            {
                continue;
            }
            ValueTextList[i].text = mine[i].ToString("0.##");
            Color c = ColorDef.ColorIns.NormalStrColor;
            // Equal values, or no player item, keep the normal colour.
            if (other != null && mine[i] != other[i])
            {
                //质量越小越好，其余数值越大越好
                bool better = i == 0 ? mine[i] < other[i] : mine[i] > other[i];
                c = better ? ColorDef.ColorIns.StrongerStrColor : ColorDef.ColorIns.WeakerStrColor;
            }
            ValueTextList[i].color = c;
        }
    }

    protected float[] GetMainValues(Equipment e)
    {
        int id = e.EquipmentID;
        switch (e.TypeOfEquipment)
        {
            case Equipment.EquipmentType.Weapon:
                WeaponData w = GearData.GetWeaponDetailInfor(id);
                // Attack speed is shown inverted, so AtkSpd 0.5 displays 2; a zero speed shows 0
                // instead of dividing.
                return new float[] { w.Mass, w.MaxDmg, w.AtkSpd > 0 ? 1f / w.AtkSpd : 0, w.CritChance };
            case Equipment.EquipmentType.Armor:
                ArmorData a = GearData.GetArmorDetailInfor(id);
                return new float[] { a.Mass, a.MaxSieldValue, a.MaxStructValue, a.VoidDamageRate };
            case Equipment.EquipmentType.Engine:
                EngineData en = GearData.GetEngineDetailInfor(id);
                return new float[] { en.Mass, en.CarryWeight, en.MaxSpeed };
            case Equipment.EquipmentType.Core:
                CoreData c = GearData.GetCoreDetailInfor(id);
                return new float[] { c.Mass, c.ElecLimDelta, c.ElecRecover };
        }
        // Other equipment types show only their mass.
        return new float[] { e.Mass };
    }
}
