/*
 * Keeps a speed buff on a set of enemies in step with a UI slider. AddBuff gives an enemy the buff
 * at the current slider value and records enemy and buff at the same index of two parallel lists.
 * Each slider change replaces every recorded buff with one at the new value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using System.Collections.Generic;
public class SpdAdjuster : MonoBehaviour
{
	[Tooltip("")]
	public Slider SpdSlider;
	[Tooltip("")]
	public AssetReferenceGameObject SpdBuff;

	public Text Lab_CurValue;

	public static SpdAdjuster Adjuster;
	protected List<Enemy> m_EnemyList = new List<Enemy>();
	protected List<Buff> m_BuffList = new List<Buff>();

	void Awake()
	{
		Adjuster = this;
		if (!SpdBuff.Asset)
		{
			SpdBuff.LoadAssetAsync();
		}
	}

	public void OnSliderChange(float value)
	{
        for (int i = 0; i < m_EnemyList.Count; i++)
		{
			// A destroyed enemy tests false; its entries leave both lists and i steps back so the
			// entry shifted into i is not skipped.
			if (!m_EnemyList[i])
			{
				m_EnemyList.RemoveAt(i);
				m_BuffList.RemoveAt(i);
				i--;
				continue;
			}

			m_EnemyList[i].RemoveBuffByIns(m_BuffList[i], Buff.TypeOfEnding.NaturalEnding);
			Buff buff = m_EnemyList[i].SpawnAndAssignBuff<GameObject>(
				(SpdAdjuster.Adjuster.SpdBuff.Asset as GameObject),
				Adjuster.gameObject,
				(float)SpdAdjuster.Adjuster.SpdSlider.value);
			m_EnemyList[i].CheckBuffAndAdd(buff);
			m_BuffList[i] = buff;
		}
		Lab_CurValue.text = Adjuster.SpdSlider.value.ToString();
	}

	public static Buff AddBuff(Enemy addTarget)
	{
		Buff buff = addTarget.SpawnAndAssignBuff<GameObject>(
				(SpdAdjuster.Adjuster.SpdBuff.Asset as GameObject),
				Adjuster.gameObject,
				(float)SpdAdjuster.Adjuster.SpdSlider.value);

		addTarget.CheckBuffAndAdd(buff);

		Adjuster.m_EnemyList.Add(addTarget);
		Adjuster.m_BuffList.Add(buff);


		return buff;
	}

	public static void RemoveBuff(Buff buff, Enemy enemy)
	{
		Adjuster.m_EnemyList.Remove(enemy);
		Adjuster.m_BuffList.Remove(buff);
	}
}
