/*
 * Summon effect that, on its NoneParaFun01 callback, spawns the Automata with the stored ID for
 * the player through the player's AutomataManager and readies it. OnSpawned clears the room and ID
 * fields and caches the player and manager when a player exists. AssignRelativeObj must set the ID
 * before the callback runs, and it also caches the player and manager if the manager is still
 * null.
 */
using UnityEngine;
using PathologicalGames;
using Pixeye.Unity;
/// <summary>
/// 召唤小自刃的特效
/// </summary>
public class AmSummonEffect : EffectAnimObj
{
    [HideInInspector]
    public DungeonRoom RelativeRoom; //所处的房间，使用时可能需要指定
    protected Player MyPlayer;

    protected AutomataManager AmMng; //AM管理
    [HideInInspector]
    public int ToSpawnAmID; //该effect关联的Am的ID
    [Foldout("音效相关", true)]
    [Tooltip("到达时音效")]
    public GameObject ArriveSFXPre;//到达时音效
    public override void OnSpawned(SpawnPool pool)
    {
        base.OnSpawned(pool);

        RelativeRoom = null;
        ToSpawnAmID = 0;
        if(MainLevelScene.PlayerSc)
        {
            MyPlayer = MainLevelScene.PlayerSc;
            AmMng = MyPlayer.AMManager;
        }

    }
    public void AssignRelativeObj( int AmID)
    {
        if(AmMng==null&&MainLevelScene.PlayerSc)
        {
            MyPlayer = MainLevelScene.PlayerSc;
            AmMng = MyPlayer.AMManager;
        }
        ToSpawnAmID = AmID;

    }

    /// <summary>
    /// 此处是召唤出小自刃
    /// </summary>
    public override void NoneParaFun01()
    {
        //召唤动画和落地动画同步
        if(MyPlayer==null)
        {
            // With no cached player, nothing is spawned and no arrival sound plays.
            return;
        }
        Automata am = AmMng.SpawnAutomataByID<Player>(ToSpawnAmID, MyPlayer);
        if (am)
        {
            am.ActiveAndGetReady();
        }
        if(ArriveSFXPre)
        {
            AudioManager.PlaySoundEffectWithOverride(ArriveSFXPre, this.transform.position);
        }
    }
}
