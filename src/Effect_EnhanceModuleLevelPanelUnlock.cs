/*
 * Holds only an animation event reference for the layer-unlocked effect.
 */
using UnityEngine;
//层级已解锁 特效

public class Effect_EnhanceModuleLevelPanelUnlock : MonoBehaviour
{
    #region 组件
    [SerializeField]
    protected CommonAnimEvent m_CommonAnimEvent;
    #endregion
}
