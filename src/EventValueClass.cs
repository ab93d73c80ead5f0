/// <summary>
/// 对话图事件节点传给代码的值
/// </summary>
[System.Serializable]
public class EventValueClass
{
    /// <summary>
    /// Single integer payload. Serializable so Unity can store it with the node data.
    /// </summary>
    public int intValue;
}
