/*
 * Spawns a grid of Inquisitor_Drill enemies column by column across a rectangle bounded by two
 * transforms, then raises a one-time completion event. UpdateBoundary must run before
 * ExecuteAction, because it caches the half-cell sizes and the row count that SpawnDrill reads.
 * ExecuteAction starts the SpawnDrill coroutine only when none is running, and each drill is built
 * by ConstructDrill from the position and prefab that SpawnDrill writes into shared fields just
 * before the call. Despawn, failure and suspend each stop the coroutine and clear its handle so a
 * later ExecuteAction can start a fresh run.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class AbActInquisitorHandCellSpawn : AbActSpawnEnemy
{
    public enum PUSH_SIDE
    {
        LEFT_TO_RIGHT,
        RIGHT_TO_LEFT
    }

    [SerializeField, Tooltip("推进方向")]
    protected PUSH_SIDE m_PushSide;

    [SerializeField, Tooltip("推进次数")]
    protected int m_PushCount;

    [SerializeField, Tooltip("")]
    protected float m_CellWidth;

    protected float m_HalfCellWidth;

    [SerializeField, Tooltip("")]
    protected float m_CellHeight;

    protected float m_HalfCellHeight;

    [SerializeField, Tooltip("列间生成间隔")]
    protected float m_LineBreak = 3;

    [SerializeField, Tooltip("销毁前等待时长")]
    protected float m_DestroyWait = 1;

    [SerializeField, Tooltip("列间摧毁间隔")]
    protected float m_DestroyBreak = 3;

    [SerializeField, Tooltip("")]
    protected bool m_FinalLineLeftTopSide;

    protected int m_XCellNum;
    protected int m_YCellNum;
    protected Transform m_LeftTop;
    protected Transform m_RightBottom;

    protected Coroutine m_CoroSpawnDrill;

    protected List<List<Inquisitor_Drill>> m_SpawnedDrill = new List<List<Inquisitor_Drill>>();
    public float DestroyBreak{get { return m_DestroyBreak;}}
    public List<List<Inquisitor_Drill>> SpawnedDrill{get { return m_SpawnedDrill;}}

    public event Action OnSummonComplete; 

    protected override void OnDespawned()
    {
        base.OnDespawned();

        if(m_CoroSpawnDrill != null)
        {
            StopCoroutine(m_CoroSpawnDrill);
        }
        m_CoroSpawnDrill = null;
    }

    public override void FailureAction()
    {
        base.FailureAction();

        if(m_CoroSpawnDrill != null)
        {
            StopCoroutine(m_CoroSpawnDrill);
        }
        m_CoroSpawnDrill = null;
    }

    public override void SuspendAction()

    {
        base.SuspendAction();

        if(m_CoroSpawnDrill != null)
        {
            StopCoroutine(m_CoroSpawnDrill);
        }
        m_CoroSpawnDrill = null;
    }

    public void UpdateBoundary(Transform leftTop, Transform rightBottom)
    {
        m_LeftTop = leftTop;
        m_RightBottom = rightBottom;
        
        m_HalfCellWidth = m_CellWidth * 0.5f;
        m_HalfCellHeight = m_CellHeight * 0.5f;

        // Width and height are measured from the left-top corner to the right-bottom corner. For
        // example, with x from 0 to 10 and y from 8 down to 0, width is 10 and height is 8.
        float width = m_RightBottom.position.x - m_LeftTop.position.x;
        float height= m_LeftTop.position.y - m_RightBottom.position.y;
        
        // Partial cells are dropped. With width 10 and cell width 3 this gives 3 columns, and with
        // height 8 and cell height 2 it gives 4 rows.
        m_XCellNum = Mathf.FloorToInt(width/m_CellWidth);
        m_YCellNum = Mathf.FloorToInt(height/m_CellHeight);
    }

    protected IEnumerator SpawnDrill()
    {   
        // Both lists are cleared first, so drills from an earlier run are no longer tracked here.
        SpawnedEnemyList.Clear();
        m_SpawnedDrill.Clear();

        m_DecidedEnemyPre = EnemyPrefab;

        // Transform
        float cellPosX = 0;
        switch (m_PushSide)
        {
            case PUSH_SIDE.LEFT_TO_RIGHT:
                // The first column is centred half a cell inside the starting edge. With left x 0
                // and cell width 2, that puts it at x 1.
                cellPosX = m_LeftTop.position.x + m_HalfCellWidth;
                break;
            case PUSH_SIDE.RIGHT_TO_LEFT:
                cellPosX = m_RightBottom.position.x - m_HalfCellWidth;
                break;
        }
        float cellPosY = m_RightBottom.position.y + m_HalfCellHeight;


        // Only m_PushCount minus one columns are full height, because the last column is built
        // separately below. With m_PushCount at 1 or less the loop is skipped, and only the final
        // column spawns, at the starting x.
        int range = m_PushCount - 1;
        List<Inquisitor_Drill> list = new List<Inquisitor_Drill>();
        for (int i = 0; i < range; i++)
        {   
            list = new List<Inquisitor_Drill>();
            m_SpawnedDrill.Add(list);
        
            for (int j = 0; j < m_YCellNum; j++)
            {
                // Rows stack upward from the bottom edge. With bottom y 0 and cell height 2, rows
                // j 0, 1 and 2 sit at y 1, 3 and 5.
                m_ActuSpawnPos = new Vector3(cellPosX, cellPosY+j*m_CellHeight, 0f);

                list.Add(ConstructDrill());
            }
            // This moves cellPosX one cell toward the far side, so after the loop it points at the
            // column for the final line.
            switch (m_PushSide)
            {
                case PUSH_SIDE.LEFT_TO_RIGHT:
                    cellPosX = cellPosX + m_CellWidth;
                    break;
                case PUSH_SIDE.RIGHT_TO_LEFT:
                    cellPosX = cellPosX - m_CellWidth;
                    break;
            }
            yield return new WaitForSeconds(m_LineBreak);
        }

        // finalLine

        if(m_FinalLineLeftTopSide)
        {
            list = new List<Inquisitor_Drill>();
            m_SpawnedDrill.Add(list);
            
            // In this case the final column holds two drills, hanging down from the top edge.
            cellPosY = m_LeftTop.position.y - m_HalfCellHeight;
            for (int i = 0; i < 2; i++)
            {
                m_ActuSpawnPos = new Vector3(cellPosX, cellPosY-i*m_CellHeight, 0);

                list.Add(ConstructDrill());
            }
        }
        else
        {
            list = new List<Inquisitor_Drill>();
            m_SpawnedDrill.Add(list);
            
            // Otherwise the final column holds three drills, stacked up from the bottom row.
            for (int i = 0; i < 3; i++)
            {
                m_ActuSpawnPos = new Vector3(cellPosX, cellPosY+i*m_CellHeight, 0);

                list.Add(ConstructDrill());
            }
        }

        yield return new WaitForSeconds(m_DestroyWait);

        OnSummonComplete?.Invoke();
        // Handlers are dropped after one invoke, so subscribers fire once per run and must
        // subscribe again for the next run.
        OnSummonComplete = null;

        // Clearing the handle lets ExecuteAction start a new run.
        m_CoroSpawnDrill = null;
    }

    protected override void ExecuteAction()
    {
        if(m_CoroSpawnDrill == null)
        {   
            m_CoroSpawnDrill = StartCoroutine(SpawnDrill());
        }
    }

    /// <summary>
    /// Reads m_ActuSpawnPos and m_DecidedEnemyPre, so the caller must set both before each call.
    /// </summary>
    Inquisitor_Drill ConstructDrill()
    {   
        if(EffectOnSpawn)
        {
            SpawnEffectAtSpecPos(EffectOnSpawn, m_ActuSpawnPos, BasicAbAction.TypeOfEffectRenderSort.CoverOwner);
        }

        var pawn = MainLevelScene.Instance.GenerateEnemyByPrefab(m_DecidedEnemyPre, m_ActuSpawnPos) as Inquisitor_Drill;
        SpawnedEnemyList.Add(pawn);

        pawn.AssignSummonAbAct(this);
        pawn.AssignEnemyRelatedRoom(MyAvaOwner.RelativeDungRoom);
        pawn.ActiveAndGetReady();

        if(!ActiveEnemyWhenSpawned)
        {
            pawn.ToggleExeBTMainPartPermission(false, RelativeEnemyAb.gameObject);
        }
        
        if(InviEnemyAfterSpawned)
        {
            // The buff is appended to the list first, and then the last element of that list is
            // handed to the drill.
            m_SpawnedInviBuffList.Add(pawn.SpawnAndAssignBuff<AbActInquisitorHandCellSpawn>(BuffPrefabBase.Instance.InviBuff_OT.Asset as GameObject, this, SpecialStateBuff.TypeOfSpecialState.Invincible));
            m_BuffedEnemy.Add(pawn);
            pawn.CheckBuffAndAdd(m_SpawnedInviBuffList[m_SpawnedInviBuffList.Count-1]);
        }
        
        // The owner's facing is copied to the drill only for Left and Right. Any other value
        // leaves the drill's facing unchanged.
        switch (MyAvaOwner.CharaToward)
        {
            case BasicAvatar.CharacterToward.Left:
                pawn.AssignAvaToward(BasicAvatar.CharacterToward.Left);
                break;

            case BasicAvatar.CharacterToward.Right:
                pawn.AssignAvaToward(BasicAvatar.CharacterToward.Right);
                break;
        }

        return pawn;
    }
}
