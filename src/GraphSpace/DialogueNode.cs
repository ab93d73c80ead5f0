/*
 * Talk node holding lines that are shown one confirmation at a time.
 */
using System.Collections.Generic;

namespace GraphSpace
{
    /// <summary>
    /// 台词节点：逐句显示 Dialogue
    /// </summary>
    public class DialogueNode : DialogueBaseNode
    {
        public List<string> Dialogue = new List<string>();
    }
}
