/*
 * Base class for ability-action conditions: Init links the owning action and its passive ability,
 * and CheckCondition writes its result into IfPassCond.
 */
using UnityEngine;

namespace AbActCondt
{
    public class AbActCondition : MonoBehaviour
    {
        [HideInInspector] public BasicPassiveAbility MyPAb;

        [HideInInspector] public BasicAbAction MyAbAct;

        [HideInInspector] public bool IfPassCond;

        /// <summary>
        /// Must run before CheckCondition in any subclass that reads MyAbAct or MyPAb. MyPAb is
        /// taken from the action's RelativePAb.
        /// </summary>
        public virtual void Init(BasicAbAction abAct)
        {
            this.MyAbAct = abAct;
            this.MyPAb = MyAbAct.RelativePAb;
        }
        public virtual void CheckCondition()
        {
            IfPassCond = false;
        }
    }
}
