/*
 * Choice node in which each option carries its own NextNode, and the picked option's NextNode
 * replaces the node's own.
 */
using System.Collections.Generic;

namespace GraphSpace
{
    /// <summary>
    /// 选项节点：玩家选中的选项决定下一节点
    /// </summary>
    public class OptionNode : DialogueBaseNode
    {
        [System.Serializable]
        public class Option
        {
            public string Text;
            /// <summary>
            /// -1 ends the dialog when this option is chosen.
            /// </summary>
            public int NextNode = -1;
        }

        public List<Option> Options = new List<Option>();

        public List<Option> GetOptions()
        {
            return Options;
        }
    }
}
