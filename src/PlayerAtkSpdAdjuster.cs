/*
 * Lets a UI slider set the strength of an attack-speed buff on the player. Each slider change
 * removes the buff this component last added, spawns a new one at the slider value and shows that
 * value in a label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
public class PlayerAtkSpdAdjuster : MonoBehaviour
{
	[Tooltip("")]
	public Slider AtkSpdSlider;
	[Tooltip("")]
	public AssetReferenceGameObject AtkSpdBuff;

	public Text Lab_CurValue;

	public static PlayerAtkSpdAdjuster Adjuster;
	protected Buff m_SpawnedBuff;

	void Awake()
	{
		Adjuster = this;
		// The buff prefab loads asynchronously, so its Asset stays null until loading finishes.
		if (!AtkSpdBuff.Asset)
		{
			AtkSpdBuff.LoadAssetAsync();
		}
	}


    public void OnSliderChange(float value)
	{
		MainLevelScene.PlayerSc.RemoveBuffByIns(m_SpawnedBuff, Buff.TypeOfEnding.NaturalEnding);

		m_SpawnedBuff = MainLevelScene.PlayerSc.SpawnAndAssignBuff<GameObject>(
			Adjuster.AtkSpdBuff.Asset as GameObject,
			Adjuster.gameObject,
			Adjuster.AtkSpdSlider.value);
		MainLevelScene.PlayerSc.CheckBuffAndAdd(m_SpawnedBuff);

		Lab_CurValue.text = Adjuster.AtkSpdSlider.value.ToString();
	}

	public Buff AddBuff()
	{
		if(Adjuster == null)
        {
			Invoke("AddBuff", 1f);
        }
		Buff buff = MainLevelScene.PlayerSc.SpawnAndAssignBuff<GameObject>(
			AtkSpdBuff.Asset as GameObject,
			gameObject,
			AtkSpdSlider.value);

		MainLevelScene.PlayerSc.CheckBuffAndAdd(buff);

		m_SpawnedBuff = buff;

		return buff;
	}

	public static void RemoveBuff(Buff buff, Enemy enemy)
	{
		
	}
}
