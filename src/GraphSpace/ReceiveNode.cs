using System.Collections.Generic;

namespace GraphSpace
{
    /// <summary>
    /// 接收节点：经 EventCenter 询问代码，代码用 ReceiveFromCode.FinishThisNode 选定分支
    /// </summary>
    public class ReceiveNode : DialogueBaseNode
    {
        public string EventName;
        /// <summary>
        /// Each value holds a NextNode; code picks one by its index.
        /// </summary>
        public List<ReceiveValueClass> Values = new List<ReceiveValueClass>();
    }
}
