/// <summary>
/// 对话图接收节点的分支：代码判定 Value 后选中该分支，对话转到 NextNode
/// </summary>
[System.Serializable]
public class ReceiveValueClass
{
    public string Value;
    /// <summary>
    /// Defaults to -1 until a branch is given a next node index.
    /// </summary>
    public int NextNode = -1;
}
