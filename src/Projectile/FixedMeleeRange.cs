/*
 * A melee hit area that keeps a list of the units inside it. Once DamageBreak seconds have built
 * up, it fires the target-layer and target-and-owner hit actions on each of them. OnTriggerEnter
 * filters colliders by TargetLayer, base-point mode, owner layer, ignored collider and unit state,
 * records impacts and adds units to TargetList; it also eliminates opposing-camp bullets it
 * touches. OnTriggerExit removes units again. Each FixedUpdate casts two parallel rays to move
 * each unit's hit effect in EffectDict to where the rays meet it, and Hide clears the targets and
 * their effects before deactivating.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using Sirenix.OdinInspector;
using DG.Tweening;

namespace Projectile
{
// 发射物：固定攻击（近战）范围
public class FixedMeleeRange : NonSpritePro
{
    /// <summary>
    /// DamageBreak is the number of seconds between damage ticks; it is hidden in the inspector.
    /// </summary>
    [HideInInspector]
    public float DamageBreak;//伤害停止时长
    /// <summary>
    /// Gathers deltaTime until it reaches DamageBreak. It advances only while TargetList has units,
    /// so time left over carries into the next unit that enters.
    /// </summary>
    protected float m_BreakTimer;//计时
    [HideInInspector]
    public List<BasicAvatar> TargetList;
    /// <summary>
    /// basePAva and targetFlag are fields shared across the branches of OnTriggerEnter; base-point
    /// mode resets them at the start of each call.
    /// </summary>
    private BasicAvatar basePAva = null;
	private bool targetFlag = false;

    #region —— OnSpawned ——
    protected override void OnSpawned(SpawnPool pool)
    {
        base.OnSpawned(pool);
        //获得spriteRenderer
        MySpriteRenderer = MySprite.GetComponent<SpriteRenderer>();
    }
    #endregion

    protected override void Update()
    {
        base.Update();
        #region 用于对target进行连续的以片为单位的伤害的代码
        // With DamageBreak 0.2 at 60 frames per second, the timer reaches 0.2 after about twelve
        // frames, every unit in TargetList is hit and the timer resets; a frame that ticks does
        // not add deltaTime.
        if (TargetList.Count != 0)
        {
            if (m_BreakTimer >= DamageBreak)
            {
                m_BreakTimer = 0;
                for (int i = 0; i < TargetList.Count; i++)
                {
                    // Each tick uses the unit's current position as the hit position.
                    TriggerActionByHitTargetLayer(TargetList[i],TargetList[i].transform.position);
                    TriggerActionByHitTargetAndOwnerLayer(TargetList[i],TargetList[i].transform.position);
                }
                return; 
            }
            m_BreakTimer += UnityEngine.Time.deltaTime;
        }
        #endregion
    }

    public override void OnTriggerEnter(UnityEngine.Collider other)
    {
        //--- 作用单位 ---
        //判断是否可以触发判定
        int n_layer = 1 << other.gameObject.layer;
        // First gate: the collider's layer must be in TargetLayer and it must not be the ignored
        // collider. In base-point mode this means the base-point layer itself must be in
        // TargetLayer.
        if((n_layer & TargetLayer.value) == (n_layer) &&
           m_ignoreCollider != other)
        {
            if (CanJudgeTrigger)
            {
                // In base-point mode, only a base-point collider yields a unit, and that unit's
                // own layer must also be in TargetLayer.
                if (IfJudgeByBasePoint)
                {
                    targetFlag = false;
                    basePAva = null;
                    //如果是根据基础判定点的规则进行判断碰撞
                    if (other.gameObject.layer == (int)PublicConstData.SearchLayerType.BasePoint)
                    {
                        //获取对应basePtr的ava信息
                        basePAva = other.gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva;
                        n_layer = 1 << basePAva.gameObject.layer;
                        targetFlag = ((n_layer & TargetLayer.value) == n_layer);
                        n_layer = 1 << RelativeAvatar.gameObject.layer;
                    }
                }
                else
                {
                    n_layer = 1 << other.gameObject.layer;
                    targetFlag = ((n_layer & TargetLayer.value) == n_layer);
                }
                // CahrFlag is true when the struck unit shares the owner's layer and
                // CheckOwnerLayer is on; traps never set it.
                var CahrFlag = false;
                //快速条件式判断
				if (OwnerType != TypeOfOwner.Trap)
				{
					bool layerFlag = false;
					if (IfJudgeByBasePoint && basePAva)
					{
						layerFlag = (basePAva.gameObject.layer == RelativeAvatar.gameObject.layer);//近战攻击用basePtr进行判定
					}
					else
					{
						layerFlag = (RelativeAvatar.gameObject.layer == other.gameObject.layer);//普通单位层
					}
					CahrFlag = (CheckOwnerLayer && layerFlag);
				}
				//近战只会触及到第一个触及的层进行伤害判定，之后抛出事件
				if (targetFlag && !CahrFlag && m_ignoreCollider != other)
                {
                    //可以触发判定时才会进行Range型单位或者发射物的移除
                    if (CanJudgeTrigger)
                    {
                        // The unit comes from the collider's AvaSelfCollDetecter, or from basePAva
                        // in base-point mode. m_ImpactState counts entries per unit: only the
                        // first entry goes on, and later ones just raise the count and return.
                        BasicAvatar ava = null;
                        if (!IfJudgeByBasePoint)
                        {
                            ava = other.gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva;
                        }
                        else
                        {
                            ava = basePAva;
                        }
                        //记录碰撞情况
                        if (m_ImpactState.ContainsKey(ava))
                        {
                            m_ImpactState[ava] += 1;
                            return;
                        }
                        else
                        {
                            m_ImpactState.Add(ava, 1);
                        }
                        // m_ImpactChar holds units already taken as targets, so each one is added
                        // to TargetList at most once.
                        if (m_ImpactChar.Contains(ava))
                        {
                            return;//说明有记录,且不是空，直接跳出
                        }
                        if (ava == null)
                        {
                            return;//说明碰到的东西不是单位
                        }
                        //当本单位无效或者死亡时进行判断跳出
                        if (ava == null || ava.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead || ava.IgnoreAllPro)
                        {
                            return; //return out.直接跳出循环即可,不需要进行下一步判定，不存在发射物状态Type
                        }
                        //排除攻击自己
                        if (IgnoredAva != null)
                        {
                            // IgnoredAva is matched by GameObject, not by component.
                            if (ava.gameObject == IgnoredAva.gameObject)
                            {
                                return;//跳出，该单位是已被无视过的，不会触发碰撞
                            }
                        }
                        // Only the MeleeRange type records the unit in m_ImpactChar here.
                        if (TypeOfProjectile.MeleeRange == ProjectileType)//只有近战型在第一次碰撞后需要把记录清空，因为后续还有判定，而直线型和范围型不需要清空记录，因为是一次性的
                        {
                            if (m_ImpactChar.Contains(ava) == true)
                            {
                                return;
                            }
                            m_ImpactChar.Add(ava);
                        }
						//近战型下应当只会触发第一个判定目标
						TargetList.Add(ava);
                    }
                }
				//此处是为了近战型的攻击对自身友方进行判定
				else if (targetFlag && CahrFlag)
				{
					// Same-layer units are only deduplicated through m_ImpactChar; the alive,
					// ignore and IgnoredAva checks of the other branch are not applied.
					BasicAvatar ava = other.gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva;
					if (m_ImpactChar.Contains(ava) == true)
					{
						return;
					}
					m_ImpactChar.Add(ava);
					TargetList.Add(ava);
				}
			}
        }

		// 敌人弹幕击中玩家的判定
		if(other.gameObject.layer == (int)PublicConstData.SearchLayerType.EnermyPro &&
			other.GetComponent<BasicProjectile>()){
			// Independent of the unit checks: any collider on the enemy-projectile layer whose
			// BasicProjectile is of another camp and of type Bullet is eliminated.
			var EnermyPro = other.GetComponent<BasicProjectile>();
			if(EnermyPro.ProjectileCamp != ProjectileCamp &&
				EnermyPro.ProjectileType == TypeOfProjectile.Bullet){ // 避免近战攻击弹道
				// 近战会作用于子弹，进行[现假散灭]的操作
				EnermyPro.BeEliminated();
			}
		}
    }

    #region —— RayBetween ——
    /// <summary>
    /// Maps each unit to its hit-effect transform. This class only reads and removes entries.
    /// </summary>
    public Dictionary<BasicAvatar, Transform> EffectDict = new Dictionary<BasicAvatar, Transform>();
    public void RayDetEffectPos()
    {
        // The rays follow the weapon's facing: when its y scale is negative, they point along -up
        // instead of up.
        Vector3 relPos = RelativeWeapon.transform.localScale.y < 0 ? -transform.up : transform.up;
        Debug.DrawRay(transform.position - transform.right * 0.43f, relPos * 2.85f, UnityEngine.Color.red);
        Debug.DrawRay(transform.position + transform.right * 0.43f, relPos * 2.85f, UnityEngine.Color.blue);
        // Two rays 2.85 long, offset 0.43 to each side of the centre, test only the layer named
        // "Enermy"; RaycastAll returns every hit along each ray, not just the nearest.
        RaycastHit[] hits01 = UnityEngine.Physics.RaycastAll(transform.position - transform.right * 0.43f, relPos, 2.85f, UnityEngine.LayerMask.GetMask("Enermy"));
        RaycastHit[] hits02 = UnityEngine.Physics.RaycastAll(transform.position + transform.right * 0.43f, relPos, 2.85f, UnityEngine.LayerMask.GetMask("Enermy"));
        List<RaycastHit> List01 = new List<RaycastHit>();
        List<RaycastHit> List02 = new List<RaycastHit>();
        for (int i = 0; i < hits01.Length; i++) List01.Add(hits01[i]);
        for (int i = 0; i < hits02.Length; i++) List02.Add(hits02[i]);
        // When both rays hit, a unit struck by both has its effect placed at the midpoint, so
        // points (1,2,0) and (1,4,0) give (1,3,0). A unit struck by only one ray uses that ray's
        // point.
        if (List01.Count != 0 && List02.Count != 0)
        {
            for (int i = 0; i < List01.Count; i++)
            {
                bool sameTarget = false;
                for (int j = 0; j < List02.Count; j++)
                {
                    if (List01[i].transform == List02[j].transform)
                    {
                        Vector3 pos = (List01[i].point + List02[j].point) * 0.5f;
                        // Only units that already have an entry in EffectDict are moved.
                        BasicAvatar ava = List01[i].transform.GetComponent<BasicAvatar>();
                        if (EffectDict.ContainsKey(ava))
                        {
                            EffectDict[ava].position = pos;
                        }
                        // Matched hits are removed from both lists, with i stepped back, so the
                        // two loops below see only single-ray hits.
                        List02.RemoveAt(j);
                        sameTarget = true;
                        break;
                    }
                }
                if (sameTarget)
                {
                    List01.RemoveAt(i);
                    i--;
                }
            }
            for (int i = 0; i < List01.Count; i++)
            {
                BasicAvatar ava = List01[i].transform.GetComponent<BasicAvatar>();
                if (EffectDict.ContainsKey(ava))
                {
                    EffectDict[ava].transform.position = List01[i].point;
                }
            }
            for (int i = 0; i < List02.Count; i++)
            {
                BasicAvatar ava = List02[i].transform.GetComponent<BasicAvatar>();
                if (EffectDict.ContainsKey(ava))
                {
                    EffectDict[ava].transform.position = List02[i].point;
                }
            }
        }
        else if (hits01.Length == 0 && hits02.Length == 0)
        {
            // When neither ray hits, every effect returns to the area's own position.
            foreach (var pair in EffectDict)
            {
                pair.Value.position = transform.position;
            }
        }
        else if (hits01.Length == 0)
        {
            // When only one ray hits, its list holds all of its hits, each placed at its own
            // point.
            for (int i = 0; i < List02.Count; i++)
            {
                BasicAvatar ava = List02[i].transform.GetComponent<BasicAvatar>();
                if (EffectDict.ContainsKey(ava))
                {
                    EffectDict[ava].position = List02[i].point;
                }
            }
        }
        else
        {
            for (int i = 0; i < List01.Count; i++)
            {
                BasicAvatar ava = List01[i].transform.GetComponent<BasicAvatar>();
                if (EffectDict.ContainsKey(ava))
                {
                    EffectDict[ava].position = List01[i].point;
                }
            }
        }
    }
    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        RayDetEffectPos();
    }
    protected override void OnTriggerStay(UnityEngine.Collider collision)
    {
        base.OnTriggerStay(collision);
    }
    #endregion


    /// <summary>
    /// Removes the unit from TargetList using the same layer or base-point rule as entry;
    /// EffectDict and the impact records are not touched here.
    /// </summary>
    protected override void OnTriggerExit(UnityEngine.Collider other)
    {
        //from here is for attack area target list
        if (!IfJudgeByBasePoint)
        {
            int n_layer = 1 << other.gameObject.layer;
            if ((n_layer & TargetLayer.value) == n_layer)
            {
                BasicAvatar ava = other.GetComponent<AvaSelfCollDetecter>().RelativeAva;
                if (TargetList.Contains(ava))
                {
                    TargetList.Remove(ava);
                }
            }
        }
        else
        {
            if (other.gameObject.layer == (int)PublicConstData.SearchLayerType.BasePoint)
            {
                BasicAvatar ava = other.GetComponent<AvaSelfCollDetecter>().RelativeAva;
                if (TargetList.Contains(ava))
                {
                    TargetList.Remove(ava);
                }
            }
        }
    }
    
    /// <summary>
    /// Removes targets from the front until the list is empty, which also dismisses their effects,
    /// then deactivates the object.
    /// </summary>
    public virtual void Hide()
    {
        while (TargetList.Count != 0)
        {
            RemoveTarget(0);
        }
        gameObject.SetActive(false);
    }
    /// <summary>
    /// The unit at index must have an EffectDict entry carrying an EffectAnimObj. That effect is
    /// told to disappear, then the unit is removed from both EffectDict and TargetList.
    /// </summary>
    public void RemoveTarget(int index)
    {
        EffectDict[TargetList[index]].GetComponent<EffectAnimObj>().DisappearSelf();
        EffectDict.Remove(TargetList[index]);
        TargetList.RemoveAt(index);
    }
}
}
