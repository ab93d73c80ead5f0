/*
 * Holds one level's passive data. LTWPropertyPAb copies LTWBuffValueThisLv into its value list, so
 * the order of those values must match that passive's buff prefabs.
 */
using System.Collections.Generic;
using UnityEngine;

public class PAbLvEffect : MonoBehaviour
{

    #region 经LevelManager数值更改后的被动数据
    [Header("PAb 触发机制相关数据")]
    [Tooltip("该等级PAb的 CD时间")]
    public float OriCDTime;

    [Tooltip("间歇作用的间隔时间")]
    public float BreakWorkTime;

    //技能相关
    [Header("被动技能各Lv所执行的Actions")]
    [Tooltip("主行为")]
    public BasicAbAction MainAction;
    [Tooltip("附带行为")]
    public List<BasicAbAction> AddiActionList;

    //本类型附带属性
    //LongTermWork                              //长期 类型
    [Header("LTW属性型相关")]
    [Tooltip("LTW型该等级的各buff属性值")]
    public List<float> LTWBuffValueThisLv;
    [Tooltip("若是叠层数的LTW型，该等级的最大层数")]
    public int MaxLTWLayers;                //安植型Buff - 该等级的最大层数
    /// <summary>
    /// The field: attributes target the backing field, so the property is serialized and shown in
    /// the inspector, while only this class and its subclasses can set it.
    /// </summary>
    [field: SerializeField]
    [field: Tooltip("到达下一层所需数值")]
    public float NumOfPerLayer { get; protected set; }  //安植型Buff - 到下一层所需的数值


    //主行为（目前为唯一附带行为）触发概率
    [Tooltip("主行为触发几率")]
    public float MainActTriggerChance = 1f;
    #endregion



}
