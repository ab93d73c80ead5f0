/*
 * Passes only when the player owner's engine mode has an extra ability whose object name begins
 * with the dash prefab's name, and fails when there is no player owner.
 */
using UnityEngine;

namespace AbActCondt
{
    public class EngineHoldCommonDash : AbActCondition
    {
        [SerializeField] private GameObject m_CommonEngineDashPrefab;

        public override void CheckCondition()
        {
            base.CheckCondition();
            
            if (MyPAb.MyPlayerOwner == null)
            {
                IfPassCond = false;
                return;
            }

            BasicBEActiveAb ability = MyPAb.MyPlayerOwner.EngineMode.ExtraAbility;
            // A prefix match lets an instance whose name adds a suffix to the prefab's name still
            // pass.
            IfPassCond = ability != null && ability.gameObject.name.StartsWith(m_CommonEngineDashPrefab.name);
        }
    }
}
