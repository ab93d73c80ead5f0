/*
 * Asset that holds the prefab for the death-trade selection panel.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "CustomObject/EnhanceModuleData/DeathTradeUIResource")]
public class DeathTradeUIResource : ScriptableObject
{
	[Tooltip("死亡后进阶改造保留选择面板")]
	public GameObject DeathTradeSelectPanelPre;
}
