/*
 * Base animation-event receiver for enemies. Init stores the owning enemy, its body animator, a
 * weapon animator when the body has an independent weapon, and a BasicBoss or BossBodyPartEnemy
 * component chosen by the enemy's class; the events below rely on Owner, so Init runs first.
 * Animation clips then call public methods to face the target, fire weapon flame, run or fail
 * ability actions by index and play step sounds. They also drive the death sequence: OnEnterDeath,
 * then SpawnDeadBodyPieces for the general effect, pieces and ground mark, then OnEndDeath.
 */
using System;
using System.Collections.Generic;
using EnemyAbility;
using Pixeye.Unity;
using Sirenix.OdinInspector;
using UnityEngine;
using Random = UnityEngine.Random;

public class EnemyAnimEvent : MonoBehaviour
{
    [HideInInspector]public Enemy Owner;
    protected Animator WeaponAnim, BodyAnim;
    /// <summary>
    /// Init sets MyBoss only for boss-class enemies and MyBossPartEnemy only for boss-part enemies;
    /// subclasses check these for null to ignore events that do not apply.
    /// </summary>
    protected BasicBoss MyBoss;
    protected BossBodyPartEnemy MyBossPartEnemy;
    
    [Foldout("一些通用技能", true)]
    [Tooltip("自杀技能")]
    public EnemyAbility.EnemySuicide SuicideAb;
    [Foldout("死亡效果相关", true)]
    [Tooltip("进入死亡时的特效")]
    public GameObject OnEnterDeathEffectPre;
    protected EffectAnimObj OnEnterDeathEffect;
    [Tooltip("死亡动画结束时特效")]
    public GameObject OnEndDeathEffectPre;
    protected EffectAnimObj OnEndDeathEffect;
    [Tooltip("死亡时是否有碎片弹出")]
    public bool IfHasPiecesWhenDes = true;
    [Tooltip("是否生成通用死亡特效")] public bool IfSpawnGeneralDeathEffect = true;
    [Tooltip("生成尸体小碎片数量")]
    public int DeadBodySmallPieceNum = 12;
    [Tooltip("生成尸体大碎片数量")]
    public int DeadBodyLargePieceNum = 4;
    [Tooltip("决定尸体碎片方式")]
    public TypeOfDecideDeadPiece DecideDeadPieceType = TypeOfDecideDeadPiece.RandomByProperty;
    public enum TypeOfDecideDeadPiece { RandomByProperty=0,ByFixedList=1}
    protected List<GameObject> DecidedDeadPieceList = new List<GameObject>();
    [Tooltip("固定的碎片prefab List")]public List<GameObject> FixedDeadPiecesPreList;
    [Tooltip("死亡后是否在地面留下印记")] public bool SpawnGroundEffectOnDeath = true;
    [Foldout("死亡效果相关",false)][Tooltip("")] public float MinSpd = 0;
    [Foldout("执行技能相关", false)]
    [Tooltip("与动画事件相关的action（要被执行或停止）")]
    public List<BasicAbAction> AbActListRelatedWithAnimEvent = new List<BasicAbAction>();
    [Foldout("通用音效相关", true)]
    [Tooltip("脚步声预制体")]
    public List<GameObject> WalkStepSFXPreList;
    /// <summary>
    /// Ground-mark prefab picked at random by RandomSelectDeadBodyByProperty; nothing else sets it,
    /// so a fixed-list death leaves no mark unless an earlier random draw picked one.
    /// </summary>
    protected GameObject m_GroundDeathEffect;

    public virtual void Init(Enemy e)
    {
        // A null enemy leaves every reference unset.
        if (e == null)
        {
            return;
        }
        Owner = e;
        // The weapon animator is taken only when the body has an independent weapon and that
        // weapon object exists.
        if (Owner.BodyStruct == BasicAvatar.StructOfBody.WithIndieWeapon&&Owner.IndieWeaponObj)
        {
            WeaponAnim = Owner.IndieWeaponObj.MyAnimator;
        }

        BodyAnim = Owner.BodySprite.GetComponent<Animator>();

        switch (e.EnemyTotalClass)
        {
            case Enemy.TotalClassOfEnemy.Boss:
            MyBoss = Owner.gameObject.GetComponent<BasicBoss>();
            break;
            case Enemy.TotalClassOfEnemy.BossPartEnemy:
            MyBossPartEnemy = Owner.gameObject.GetComponent<BossBodyPartEnemy>();
            break;
            default:
            break;
        }
    }

    public void FaceToPlayer()
    {
        Owner.FaceToMyTargetVec();
    }

    public void SpawnIndieWGunFlame()
    {
        if (!Owner.IndieWeaponObj)
        {
            return;
        }
        Owner.IndieWeaponObj.SpawnGunFlameEffect();
    }

    /// <summary>
    /// Count &lt; actIndex + 1 means the index is past the end, so with 3 actions index 3 is
    /// ignored. Otherwise the action is handed to the ability that owns it, which runs it.
    /// </summary>
    public void ExeAbActByIndex(int actIndex)
    {
        if (AbActListRelatedWithAnimEvent.Count < actIndex + 1)
        {
            return;
        }
        AbActListRelatedWithAnimEvent[actIndex].RelativeEnemyAb.ExecuteAssignedMyAct(AbActListRelatedWithAnimEvent[actIndex]);
    }

    /// <summary>
    /// Uses the same guard as ExeAbActByIndex, but tells the owning ability that the action failed.
    /// </summary>
    public void FailureAbActByIndex(int actIndex)
    {
        if (AbActListRelatedWithAnimEvent.Count < actIndex + 1)
        {
            return;
        }
        AbActListRelatedWithAnimEvent[actIndex].RelativeEnemyAb.FailAssignedMyAct(AbActListRelatedWithAnimEvent[actIndex]);
    }

    /// <summary>
    /// Ends the owner's ability at that position in MyAbilityList; an index past the end is
    /// ignored.
    /// </summary>
    public void EndAbilityByAbIndex(int AbSort)
    {
        if (Owner.MyAbilityList.Count<AbSort+1)
        {
            return;
        }
        Owner.MyAbilityList[AbSort].EndAbility();
    }

    /// <summary>
    /// The owner's own death handling runs first; then the optional entry effect is spawned and
    /// kept drawing over the owner, and then the death voice plays.
    /// </summary>
    public void OnEnterDeath()
    {
        Owner.OnEnterDeath();
        if (OnEnterDeathEffectPre)
        {
            OnEnterDeathEffect=Owner.SpawnEffectAtSpecificPos(OnEnterDeathEffectPre, Owner.transform.position, BasicAvatar.TypeOfEffectRenderSort.CoverOwner);
            OnEnterDeathEffect.SyncRenderSortWithAnObj(Owner,EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);
        }

        AudioManager.AudioMngIns.PlayEnemyDeathVoice(Owner);
    }

    /// <summary>
    /// Ends the suicide ability if one is set and spawns the optional end effect the same way as
    /// OnEnterDeath; only then does it call the owner's OnEndDeath.
    /// </summary>
    public void OnEndDeath()
    {
        if (SuicideAb)
        {
            SuicideAb.EndAbility();
        }
        if (OnEndDeathEffectPre)
        {
            OnEndDeathEffect=Owner.SpawnEffectAtSpecificPos(OnEndDeathEffectPre, Owner.transform.position, BasicAvatar.TypeOfEffectRenderSort.CoverOwner);
            OnEndDeathEffect.SyncRenderSortWithAnObj(Owner, EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);
        }

        Owner.OnEndDeath();
    }

    /// <summary>
    /// An enemy falling into a cliff gets no effect, sound, pieces or ground mark.
    /// </summary>
    public void SpawnDeadBodyPieces()
    {
        if (Owner.IsFallingIntoCliff)
        {
            return;
        }

        if (IfSpawnGeneralDeathEffect)
        {
            SpawnGeneralDeathEffect();
        }

        AudioManager.AudioMngIns.PlayEnemyDeathExpSFX(Owner);
        
        DecidedDeadPieceList.Clear();
        // RandomByProperty draws the small pieces and then the large ones, 12 plus 4 for 16 by
        // default; ByFixedList uses the configured prefabs.
        switch (DecideDeadPieceType)
        {
            case TypeOfDecideDeadPiece.RandomByProperty:
            RandomSelectDeadBodyByProperty(DeadBodySmallPieceNum,0);
            RandomSelectDeadBodyByProperty(DeadBodyLargePieceNum,1);
            break;
            case TypeOfDecideDeadPiece.ByFixedList:
            DecidedDeadPieceList = FixedDeadPiecesPreList;
            break;
        }
        // Returning here also skips the ground mark below.
        if (DecidedDeadPieceList.Count == 0)
        {
            return;
        }
        for (int i = 0; i < DecidedDeadPieceList.Count; i++)
        {
            // Each piece comes from the shared pool and is placed at this object's x and y with z
            // set to 0. When it has a PiecesGizmos, it is initialised with that position and a
            // zero vector.
            var piece = MainLevelScene.Instance.GizmosPool.Spawn(DecidedDeadPieceList[i].transform);
            var spawnPos = new Vector3(transform.position.x, transform.position.y, 0);
            piece.transform.position = spawnPos;
            var relGizmos = piece.GetComponent<PiecesGizmos>();
            if (relGizmos)
            {
                relGizmos.InitPieceByGizmos(spawnPos, Vector3.zero);
            }
        }

        if (SpawnGroundEffectOnDeath && m_GroundDeathEffect)
        {
            var _do = MainLevelScene.Instance.GizmosPool.Spawn(m_GroundDeathEffect);
            _do.position = new Vector3(transform.position.x, transform.position.y, 0);
        }
    }

    /// <summary>
    /// Picks the dungeon generator's bio or mechanical death effect by the owner's image class;
    /// mixed enemies use the bio effect, and the Null class spawns none.
    /// </summary>
    private void SpawnGeneralDeathEffect()
    {
        GameObject relEffectPre = null;
        switch (Owner.EnemyImageClass)
        {
            case Enemy.ImageClassOfEnemy.Biological:
                relEffectPre = MMDungeonGenerator.MMDGIns.EnemyDeathEffect_Bio.Asset as GameObject;
                break;
            case Enemy.ImageClassOfEnemy.Machanical:
                relEffectPre = MMDungeonGenerator.MMDGIns.EnemyDeathEffect_Mac.Asset as GameObject;
                break;
            case Enemy.ImageClassOfEnemy.MacAndBio:
                relEffectPre = MMDungeonGenerator.MMDGIns.EnemyDeathEffect_Bio.Asset as GameObject;
                break;
            case Enemy.ImageClassOfEnemy.Null:
                return;
        }
       
        Owner.SpawnEffectAtSpecificPos(relEffectPre, transform.position, BasicAvatar.TypeOfEffectRenderSort.CoverOwner);
    }

    /// <summary>
    /// Appends targetNum random prefabs from the small list (sizeIndex 0) or the large list
    /// (sizeIndex 1) for the owner's image class. Each draw also picks the ground mark again, so
    /// the last draw decides it.
    /// </summary>
    private void RandomSelectDeadBodyByProperty(int targetNum,int sizeIndex)
    {
        List<GameObject> relaList = new List<GameObject>();
        for (int i = 0; i < targetNum; i++)
        {
            GameObject spawnedPiece = null;
            switch (Owner.EnemyImageClass)
            {
                case Enemy.ImageClassOfEnemy.Biological:
                switch (sizeIndex)
                {
                    case 0:
                    relaList = DataPreLoad.DeadPieceList_BioSmall;
                    break;
                    case 1:
                    relaList = DataPreLoad.DeadPieceList_BioLarge;
                    break;
                }
                m_GroundDeathEffect = DataPreLoad.GroundDeadEffect_BioList[Random.Range(0,DataPreLoad.GroundDeadEffect_BioList.Count)];
                break;
                case Enemy.ImageClassOfEnemy.Machanical:
                switch (sizeIndex)
                {
                    case 0:
                    relaList = DataPreLoad.DeadPieceList_MacSmall;
                    break;
                    case 1:
                    relaList = DataPreLoad.DeadPieceList_MacLarge;
                    break;
                }
                m_GroundDeathEffect = DataPreLoad.GroundDeadEffect_MacList[Random.Range(0, DataPreLoad.GroundDeadEffect_MacList.Count)];
                break;
                case Enemy.ImageClassOfEnemy.MacAndBio:
                // Mixed enemies draw from a new list that joins the bio and mechanical prefabs, so
                // the shared lists are left unchanged; their ground mark comes from the mechanical
                // list.
                switch (sizeIndex)
                {
                    case 0:
                    relaList = new List<GameObject>(DataPreLoad.DeadPieceList_BioSmall);
                    foreach (var pre in DataPreLoad.DeadPieceList_MacSmall)
                    {
                        relaList.Add(pre);
                    }
                    break;
                    case 1:
                    relaList = new List<GameObject>(DataPreLoad.DeadPieceList_BioLarge);
                    foreach (var pre in DataPreLoad.DeadPieceList_MacLarge)
                    {
                        relaList.Add(pre);
                    }
                    break;
                }
                m_GroundDeathEffect = DataPreLoad.GroundDeadEffect_MacList[Random.Range(0, DataPreLoad.GroundDeadEffect_MacList.Count)];
                break;
                case Enemy.ImageClassOfEnemy.Null:
                return;
            }
            
         
            // With int bounds, Random.Range excludes the maximum, so any index from 0 to Count - 1
            // can be drawn; a null prefab is not added.
            spawnedPiece = relaList[Random.Range(0, relaList.Count)];
            
            
            if (spawnedPiece)
            {
                DecidedDeadPieceList.Add(spawnedPiece);
            }
        }
    }

    /// <summary>
    /// Plays the chosen step sound at the owner's position; an empty list or an index past the end
    /// plays nothing.
    /// </summary>
    public void PlayStepSFXByIndex(int stepSFXIndex)
    {
        if (WalkStepSFXPreList.Count == 0)
        {
            return;
        }

        if (stepSFXIndex > WalkStepSFXPreList.Count - 1)
        {
            return;
        }
        AudioManager.PlaySoundEffectWithOverride(WalkStepSFXPreList[stepSFXIndex],Owner.transform.position);
    }
}
