/*
 * Base component for room actions: InitRoomAction binds the owning room and caches the scene's
 * enemy pool, which subclasses read after calling the base version.
 */
using UnityEngine;

namespace RoomActions
{
    public class BasicRoomAction : MonoBehaviour
    {

        //房间动作 提供方法 给房间执行

        [HideInInspector]
        public DungeonRoom RelativeRoom;
        protected PathologicalGames.SpawnPool EnemyPool;

        protected virtual void Start()
        {

        }

        protected virtual void Update()
        {

        }

        public virtual void InitRoomAction(DungeonRoom room)
        {
            RelativeRoom = room;
            EnemyPool = MainLevelScene.Instance.EnemyPool;
        }
    }
}
