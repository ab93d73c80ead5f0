/*
 * Shows the name and description of one enhancement node, looked up through EnhanceModuleManager
 * by tree, level and node index. The panel's RectTransforms are exposed to callers through
 * read-only properties.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EnhanceModuleNodeDetailPanel : MonoBehaviour
{
    [SerializeField] protected RectTransform m_BaseCalcTran;
    public RectTransform BaseCaclTran
    {
        get
        {
            return m_BaseCalcTran;
        }
    }
    [SerializeField] protected RectTransform m_RectTran;
    public RectTransform RectTran 
    {
        get
        {
            return m_RectTran;
        }
    }
    [SerializeField] protected RectTransform m_RectTran_Pos;
    public RectTransform RectTranPos
    {
        get
        {
            return m_RectTran_Pos;
        }
    }
    [Tooltip("增强名")]
    [SerializeField] protected TMP_Text m_Lab_Name;
    [Tooltip("增强描述")]
    [SerializeField] protected TMP_Text m_Lab_Description;

    /// <summary>
    /// Unpacks x as the tree index, y as the level index and z as the node index.
    /// </summary>
    public void UpdateContent(Vector3Int _idx)
    {
        UpdateContent(_idx.x, _idx.y, _idx.z);
    }
    public void UpdateContent(int _treeIdx,int _levelIdx,int _nodeIdx)
    {
        m_Lab_Name.text = EnhanceModuleManager.GetName(_treeIdx, _levelIdx, _nodeIdx);
        m_Lab_Description.text = EnhanceModuleManager.GetDescription(_treeIdx, _levelIdx, _nodeIdx);
    }
}
