using UnityEngine;

namespace GraphSpace
{
    /// <summary>
    /// 对话图节点基类：NextNode 为下一节点序号，-1 为结束
    /// </summary>
    public abstract class DialogueBaseNode : ScriptableObject
    {
        /// <summary>
        /// Index into DialogueGraph.Nodes. -1 ends the dialogue.
        /// </summary>
        public int NextNode = -1;
    }
}
