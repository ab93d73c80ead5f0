
/*
 * Passes while the spider boss room linked to the player holds fewer spawners than the cap. On
 * every second consecutive pass it raises the room's CurSpiderSpawnerNum by one. Outside a
 * BossRoom_Spider the cast yields null, and the check fails.
 */
namespace AbActCondt
{
    public class CheckSpawnerNum : AbActCondition
    {
        [UnityEngine.Tooltip("当前最大生成器数量")]
        public int MaxNum;

        [UnityEngine.Tooltip("行为是否由行为树触发")]
        public bool ActTriggerByBT = true;
        
        protected int m_ActuNum;
        protected bool m_SecCheck;

        private BossRoom_Spider _spiderRoom;
        
        public override void Init(BasicAbAction abAct)
        {
            base.Init(abAct);
            m_ActuNum = MaxNum;
            // Init clears the alternation, so the first pass after initialising never increments
            // the count; the second one does. A failed check leaves the flag unchanged.
            m_SecCheck = false;
        }
        
        public override void CheckCondition()
        {
            _spiderRoom = MainLevelScene.PlayerSc.RelativeDungRoom as BossRoom_Spider;
            if (_spiderRoom && _spiderRoom.CurSpiderSpawnerNum < m_ActuNum)
            {
                IfPassCond = true;
                
                if (!m_SecCheck)
                {
                    m_SecCheck = true;
                }
                else
                {
                    _spiderRoom.CurSpiderSpawnerNum += 1;
                    m_SecCheck = false;
                }
            }
            else
            {
                IfPassCond = false;
            }
        }
    }
}
