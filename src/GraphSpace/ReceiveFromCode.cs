/*
 * Lets event handlers answer a receive node by passing the chosen value's NextNode to
 * DialogManager; a null list or an out-of-range index is ignored.
 */
using System.Collections.Generic;

namespace GraphSpace
{
    /// <summary>
    /// 代码回复接收节点
    /// </summary>
    public static class ReceiveFromCode
    {
        public static void FinishThisNode(List<ReceiveValueClass> _values, int _index)
        {
            if (_values == null || _index < 0 || _index >= _values.Count)
            {
                return;
            }
            DialogManager.FinishReceive(_values[_index].NextNode);
        }
    }
}
