/*
 * Event node whose event name and values are fired through EventCenter before the graph continues.
 */
using System.Collections.Generic;

namespace GraphSpace
{
    /// <summary>
    /// 事件节点：经 EventCenter 通知代码后继续
    /// </summary>
    public class EventNode : DialogueBaseNode
    {
        public string EventName;
        public List<EventValueClass> Values = new List<EventValueClass>();
    }
}
