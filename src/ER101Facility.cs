/*
 * Processing facility that plays its work animation at most once. HasWorked is set on the first
 * StartWork, later calls return early, and the animation restarts from time 0 on layer 0.
 */
using UnityEngine;

/// <summary>
/// 怪异工程师事件的加工设施：工作动画中按工程师的决定抢走装备或给予奖励（动画事件见ER101FacilityAnimEvent）
/// </summary>
public class ER101Facility : BasicObj
{
    [Header("ER101")]
    public NPCStrangeEngineer MyNPC;
    [Tooltip("舱门图片")]
    public SpriteRenderer DoorPart;
    public Animator MyAnimator;
    [Tooltip("工作动画状态名")]
    public string WorkAnimSName = "Work";
    [HideInInspector]
    public bool HasWorked;

    public void StartWork()
    {
        if (HasWorked)
        {
            return;
        }
        HasWorked = true;
        if (MyAnimator)
        {
            MyAnimator.Play(WorkAnimSName, 0, 0f);
        }
    }
}
