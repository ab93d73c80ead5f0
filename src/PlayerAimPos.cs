/*
 * Keeps a list of the enemies that are inside this object's capsule trigger and picks the living
 * one nearest a given point. The trigger callbacks add and remove enemies when colliders on layer
 * 12 enter and leave. Death removal and clearing are done by other code. If no candidate is alive,
 * a raycast from the player toward the player's follow position can supply a target instead. The
 * first instance becomes the static instance, and any later instance disables itself.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Pixeye.Unity;

public class PlayerAimPos : MonoBehaviour
{
    protected List<Enemy> m_CatchedEnemyList = new List<Enemy>();

    public List<Enemy> CatchedEnemy
    {
        get => m_CatchedEnemyList;
    }

    [SerializeField, Tooltip("")] protected float m_RayWidth;
    [SerializeField, Tooltip("")] protected CapsuleCollider m_CapCollider;

    protected Enemy m_CatchedEnemyThisTime;
    
    private List<Enemy> m_enemyDistanceSortResList = new List<Enemy>();
    
    private void Start()
    {
        // The capsule radius is set once from m_RayWidth, so changing m_RayWidth later has no
        // effect.
        m_CapCollider.radius = m_RayWidth;
    }
    
    /// <summary>
    /// 拿到距离中心点最近的敌人
    /// </summary>
    public Enemy FindNearestEnemy(Vector3 center,bool activeRayCheckIfFindNone)
    {
        if (m_CatchedEnemyList.Count == 0)
        {
            if (!activeRayCheckIfFindNone) return null;
            else return TryToGetTargetByRayCheck();
        }

        // Dead entries stay in the list but are never chosen.
        m_enemyDistanceSortResList = m_CatchedEnemyList.FindAll((n) => n.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive);
        
        if (m_enemyDistanceSortResList.Count == 0)
        {
            if (!activeRayCheckIfFindNone) return null;
            else return TryToGetTargetByRayCheck();
        }
        
        m_enemyDistanceSortResList = m_enemyDistanceSortResList.OrderBy(n => Vector3.Distance(center, n.transform.position)).ToList();
        
        //结束了，进行返回
        return m_enemyDistanceSortResList[0];
        
        // RaycastAll returns hits in no set order, so they are sorted by the distance of each
        // hit's transform from the player, and the nearest is used. It returns null when nothing
        // is hit or the nearest hit has no detector.
        Enemy TryToGetTargetByRayCheck() 
        {
            RaycastHit[] ArrayStRes = Physics.RaycastAll(MainLevelScene.PlayerSc.transform.position, MainLevelScene.PlayerSc.FollowPos.transform.position - MainLevelScene.PlayerSc.transform.position, VirtualCursorManager.VCursorMngIns.FixedRange, 4096);
            if (ArrayStRes.Length != 0)
            {
                var FirstPosGroup = ArrayStRes.OrderBy(n => Vector3.Distance(MainLevelScene.PlayerSc.transform.position, n.transform.position)).ToArray();
                var firstPos = FirstPosGroup[0];
                return firstPos.collider.GetComponent<AvaSelfCollDetecter>()?.MyEnemy;
            }
            return null;
        }
    }

    public void TryToRemoveEnemyWhenItDead(Enemy enemy)
    {
        if (m_CatchedEnemyList.Contains(enemy))
        {
            m_CatchedEnemyList.Remove(enemy);
        }
    }

    public void ClearAllEnterData()
    {
        m_CatchedEnemyList.Clear();
    }
    
    protected Vector3 m_awayColliderCenter = new Vector3(0, 0, -100);
    public void ToggleCollider(bool toggle)
    {
        // Turning off moves the capsule to (0, 0, -100) instead of disabling it. Enemies already
        // in the list stay until they leave the trigger or are removed.
        m_CapCollider.center = toggle? Vector3.zero:m_awayColliderCenter;
    }
    public static PlayerAimPos instance;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            this.enabled = false;
        }
    }
    
    protected void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 12)
        {
            m_CatchedEnemyThisTime = other.gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva as Enemy;
            
            if (m_CatchedEnemyThisTime != null)
            {
                // One enemy can own several colliders, so this check keeps each enemy in the list
                // only once.
                if (!m_CatchedEnemyList.Contains(m_CatchedEnemyThisTime))
                {
                    m_CatchedEnemyList.Add(m_CatchedEnemyThisTime);
                }
            }
        }
    }

    protected void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == 12)
        {
            m_CatchedEnemyThisTime = other.gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva as Enemy;
            
            if (m_CatchedEnemyThisTime != null)
            {
                if (m_CatchedEnemyList.Contains(m_CatchedEnemyThisTime))
                {
                    m_CatchedEnemyList.Remove(m_CatchedEnemyThisTime);
                }
            }
        }
    }  
}
