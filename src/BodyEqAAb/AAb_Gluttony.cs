/*
 * Reconfigures the bite skill for each active-ability level by swapping the body animation name
 * and the projectile prefab that BiteAct fires. Level 1 uses BiteLv1 with the Lv1 projectile,
 * level 2 keeps BiteLv1 with the Lv2 projectile, and level 3 switches to BiteLv3 with the Lv2
 * projectile. Ability strength changes nothing in this class.
 */
using UnityEngine;
using DG.Tweening;

namespace BodyEqAAb
{
    public class AAb_Gluttony : BasicBEActiveAb
    {
        [Header("暴食")]
        [Tooltip("咬合ACt")]
        public AbActBodyEqLaunchPro BiteAct;
        [Tooltip("Lv1Pro")]
        public GameObject BiteLv1Pre;
        [Tooltip("Lv2Pro")]
        public GameObject BiteLv2Pre;

        protected override void UpdateAAbFuncByEachAAbStrength()
        {

        }

        protected override void ChangeAAbFuncByLv1()
        {
            ReplaceSkillBodyAnimSName("BiteLv1");
            BiteAct.TheProPre = BiteLv1Pre;
        }
        protected override void ChangeAAbFuncByLv2()
        {
            ReplaceSkillBodyAnimSName("BiteLv1");
            BiteAct.TheProPre = BiteLv2Pre;
        }
        protected override void ChangeAAbFuncByLv3()
        {
            ReplaceSkillBodyAnimSName("BiteLv3");
            BiteAct.TheProPre = BiteLv2Pre;
        }
    }
}
