
/*
 * Passes while the spider boss room linked to the player holds fewer small spiders than the cap.
 * On every second consecutive pass it raises the room's CurSmallSpiderNum by one. A failed check
 * does not reset m_SecCheck. Outside a BossRoom_Spider the cast yields null, and the check fails.
 */
namespace AbActCondt
{
    public class CheckSmallSpiderNum : AbActCondition
    {
        [UnityEngine.Tooltip("当前可由中蜘蛛吐网生成的最大小蜘蛛数量")]
        public int MaxNum;

        [UnityEngine.Tooltip("行为是否由行为树触发")]
        public bool ActTriggerByBT = true;

        protected int m_ActuNum;
        protected bool m_SecCheck;

        private BossRoom_Spider _spiderRoom;
        
        public override void Init(BasicAbAction abAct)
        {
            base.Init(abAct);
            // The cap is copied only here, so later changes to MaxNum take effect only after Init
            // runs again.
            m_ActuNum = MaxNum;
        }
        
        public override void CheckCondition()
        {
            _spiderRoom = MainLevelScene.PlayerSc.RelativeDungRoom as BossRoom_Spider;
            if (_spiderRoom && _spiderRoom.CurSmallSpiderNum < m_ActuNum)
            {
                IfPassCond = true;
                
                if (!m_SecCheck)
                {
                    m_SecCheck = true;
                }
                else
                {
                    _spiderRoom.CurSmallSpiderNum += 1;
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
