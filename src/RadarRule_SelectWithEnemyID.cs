/*
 * Filters a radar's discovered-object list in place by enemy ID. One mode removes the entries
 * whose ID is in TargetIDList, and the other removes the entries whose ID is not in it. Entries
 * without an Enemy component are kept in both modes.
 */
using System; using System.Collections.Generic;
using UnityEngine;

//排除方式: 排除掉指定ID的目标 / 排除掉除了指定ID的目标(!!若无对应的目标, 将会使得没有目标可侦测)
public class RadarRule_SelectWithEnemyID : BasicRadarExcludeFunction
{ 
    public enum ID_ADJUST_TYPE
    {
        EXCLUDE_TARGET_ID = 0,
        EXCLUDE_OTHER_ID = 1,
    }

    [Tooltip("是否排除目标ID")]
    public ID_ADJUST_TYPE ExcludeTargetType = ID_ADJUST_TYPE.EXCLUDE_TARGET_ID;

    [Tooltip("要处理的目标ID")]
    public List<int> TargetIDList = new List<int>();

    /// <summary>
    /// Scratch field overwritten for each entry; it holds no state between calls.
    /// </summary>
    protected Enemy m_TempEnemy;

    public override void ExecuteExclude()
    {
        switch(ExcludeTargetType)
        {
            //排除掉指定ID的目标
            case ID_ADJUST_TYPE.EXCLUDE_TARGET_ID:
                for (int i = 0; i < RelRadar.DiscObjDataList.Count; i++)
                {
                    m_TempEnemy = RelRadar.DiscObjDataList[i].DiscoveredObj.GetComponent<Enemy>();
                    if (m_TempEnemy)
                    {
                        if (TargetIDList.Contains(m_TempEnemy.EnermyID))
                        {
                            RelRadar.DiscObjDataList.RemoveAt(i);
                            // Steps back after removal so the element that shifted into slot i is
                            // checked. For example, removing A from [A,B] at i=0 sets i to -1, and
                            // the next pass checks B at index 0.
                            i--;
                        }
                    }
                }
                break;

            //排除掉除了指定ID的目标(!!若无对应的目标, 将会使得没有目标可侦测)
            case ID_ADJUST_TYPE.EXCLUDE_OTHER_ID:
                for (int i = 0; i < RelRadar.DiscObjDataList.Count; i++)
                {
                    m_TempEnemy = RelRadar.DiscObjDataList[i].DiscoveredObj.GetComponent<Enemy>();
                    if (m_TempEnemy)
                    {
                        //判断目标ID是否匹配
                        if (TargetIDList.Contains(m_TempEnemy.EnermyID))
                        {

                        }
                        //不匹配则移除, 要处理的仅是目标对象
                        else
                        {
                            // With an empty TargetIDList, every entry that has an Enemy component
                            // is removed.
                            RelRadar.DiscObjDataList.RemoveAt(i);
                            i--;
                        }
                    }
                }
                break;
        }
    }
}
