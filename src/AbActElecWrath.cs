/*
 * Draws electric current effects from the owner to each target that the area search finds, on top
 * of the inherited damage behaviour. Each target update rebuilds one current sprite and one hit
 * spark per target, or clears them all when the list is empty. While the game is ongoing, Update
 * re-aims and resizes each pair every frame. The current and spark lists are filled in step with
 * TargetObjList, so index i refers to the same target in all three.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbActElecWrath : AbActP2PAtkEnermyInArea
{
    [Header("ElecWrath")] [Tooltip("电流特效")]
    public GameObject CycleCurrentPre;

    [Tooltip("视觉表现是否与当前电力百分比有关")]
    public bool NeedAtMaxElec = true;

    [Tooltip("击中火花特效")] public GameObject CurrentHitEffectPre;

    public List<EffectAnimObj> SpawnedCurrentList = new List<EffectAnimObj>();

    public List<EffectAnimObj> SpawnedHitEffecList = new List<EffectAnimObj>();

    protected override void WhenFirstTimeGetTargetList()
    {
        // On the first non-empty update this runs from inside the base handler, and
        // SpawnCurrentEffect runs again right afterwards in WhenUpdateTargetListFromHelper. The
        // clear at the start of SpawnCurrentEffect means only the second set of effects remains.
        base.WhenFirstTimeGetTargetList();
        SpawnCurrentEffect();
    }

    public override void WhenUpdateTargetListFromHelper(List<GameObject> targetList, List<float> distanceList)
    {
        base.WhenUpdateTargetListFromHelper(targetList, distanceList);

        if (TargetObjList.Count > 0)
        {
            SpawnCurrentEffect();
        }
        else
        {
            ClearAllCurrentEffect();
        }
    }

    protected virtual void SpawnCurrentEffect()
    {
        if (NeedAtMaxElec)
        {
            // With NeedAtMaxElec, nothing is cleared or spawned unless electricity is at the
            // maximum, so effects from an earlier spawn stay as they were.
            if (MyPlayer.ElectricityValue < MyPlayer.CurElecMaxLim)
            {
                return;
            }
        }

        ClearAllCurrentEffect();
        for (var i = 0; i < TargetObjList.Count; i++)
        {
            SpawnEffectAttachtoAvaPos(CycleCurrentPre, MyAvaOwner, 1,
                TypeOfEffectRenderSort.CoverOwner);
            // m_SpawnedEffectAnim holds the effect created by the call just above, so it has to be
            // read before the next spawn overwrites it.
            SpawnedCurrentList.Add(m_SpawnedEffectAnim);
            var towardVec = TargetObjList[i].transform.position - m_SpawnedEffectAnim.transform.position;
            CorrectCurrentEffectToward(m_SpawnedEffectAnim.transform,towardVec);
            // The current is 85% of the target distance long and the spark sits at 90%. A target
            // 10 units away gives a current 8.5 long and a spark 9 units along the direction.
            m_SpawnedEffectAnim.MySprite.size = new Vector2(TargetDisList[i] * 0.85f, 1);
            var hitPointPos = m_SpawnedEffectAnim.transform.position + towardVec.normalized * TargetDisList[i] * 0.9f;
            var tarHitE = EffectLoader.GetEffectObj(CurrentHitEffectPre.name);
            // Falls back to the prefab itself when EffectLoader finds nothing under its name.
            tarHitE = tarHitE ? tarHitE : CurrentHitEffectPre;
            var hitE = MainLevelScene.EffectPool.Spawn(tarHitE).GetComponent<EffectAnimObj>();
            hitE.transform.parent = m_SpawnedEffectAnim.transform;
            hitE.transform.position = hitPointPos;
            hitE.AssignSpriteRenderSort(500);
            SpawnedHitEffecList.Add(hitE);
        }
    }

    protected virtual void ClearAllCurrentEffect()
    {
        for (var i = 0; i < SpawnedCurrentList.Count; i++)
        {
            SpawnedCurrentList[i].DisappearSelf();
        }

        SpawnedCurrentList.Clear();

        for (var i = 0; i < SpawnedHitEffecList.Count; i++)
        {
            SpawnedHitEffecList[i].DisappearSelf();
            // Sparks were parented to current effects, so they are moved back under the pool's
            // transform before the list is dropped.
            SpawnedHitEffecList[i].transform.parent = MainLevelScene.EffectPool.transform;
        }

        SpawnedHitEffecList.Clear();
    }

    protected virtual void CorrectCurrentEffectToward(Transform trans, Vector3 towardVec)
    {
        // Vector3.Angle gives no sign, so the z of the cross product picks the turn direction. The
        // current's up axis then ends up pointing at the target.
        var angleV = Vector3.Angle(trans.up, towardVec);
        if (Vector3.Cross(trans.up, towardVec).z > 0)
        {
            trans.rotation=Quaternion.Euler(new Vector3(0,0,trans.eulerAngles.z+angleV));
        }
        else
        {
            trans.rotation=Quaternion.Euler(new Vector3(0,0,trans.eulerAngles.z-angleV));
        }
    }

    protected override void Update()
    {
        base.Update();
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }

        if (TargetObjList.Count > 0)
        {
            // Bounding by all three lists keeps indexing within the shortest one, for example when
            // NeedAtMaxElec skipped spawning and the effect lists are empty.
            for (var i = 0; i < TargetObjList.Count && i < SpawnedCurrentList.Count && i < SpawnedHitEffecList.Count; i++)
            {
                var towardVec = TargetObjList[i].transform.position - SpawnedCurrentList[i].transform.position;
                CorrectCurrentEffectToward(SpawnedCurrentList[i].transform,towardVec);
                var dis = Vector3.Distance(TargetObjList[i].transform.position,
                    SpawnedCurrentList[i].transform.position);
                SpawnedCurrentList[i].MySprite.size = new Vector2(dis * 0.85f, 1);
                var hitPointPos = SpawnedCurrentList[i].transform.position + towardVec.normalized * dis * 0.9f;
                SpawnedHitEffecList[i].transform.position = hitPointPos;
            }
        }
    }

    public override void FailureAction()
    {
        base.FailureAction();
        ClearAllCurrentEffect();
    }
}
