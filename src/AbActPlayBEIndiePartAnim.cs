/*
 * Drives the animator of the body equipment's independent part, either playing a named state from
 * a given start progress or setting a bool parameter, as PlayType selects.
 */
using ExcelDataReader;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class AbActPlayBEIndiePartAnim : BodyEqAbAction
{


    public enum TypeOfPlay : int
    {
        PlayStateAnim = 0,

        SetBoolCondition = 1,        

    }

    [Header("身体装备的独立部件 播放动画")]
    [Tooltip("播放方式")]
    public TypeOfPlay PlayType;

    [Tooltip("要播放的目标状态动画名")]
    public string TargetAnimSName = null;
    [Tooltip("状态动画开始的进度")]
    public float TargetStateProcess = 0f;



    [Tooltip("要设置的动画bool条件名")]
    public string TargetBoolName = null;
    [Tooltip("")]
    public bool TargetBool = false;


protected override bool CheckSpecificExtraCond()
{

     bool res = false;
     // Runs only when the part exists and has an animator, so ExecuteAction can call it without
     // further checks.
     if(RelativeBodyEq.IndiePartObj && RelativeBodyEq.IndiePartObj.MyAnimator)
     {
         res = true;
     }

     return res;
}

protected override void ExecuteAction()
{

     // Only the fields that match PlayType are read; the others are ignored.
     switch(PlayType)
     {

         case TypeOfPlay.PlayStateAnim:

             RelativeBodyEq.IndiePartObj.PlayTargetStateAnim(TargetAnimSName,TargetStateProcess);

             break;

         case TypeOfPlay.SetBoolCondition:

             RelativeBodyEq.IndiePartObj.PlayTargetAnimBoolCondit(TargetBoolName, TargetBool);

             break;

         default:break;
     
     }


}

}
