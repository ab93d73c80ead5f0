/// <summary>
/// 幻影Ava：只借用BehavAvatar的寻路代理（MyAgent）来试算路径，自身不附加其他行为
/// </summary>
public class BehavPhantom : BehavAvatar
{
}
