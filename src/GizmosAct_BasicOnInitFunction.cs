/*
 * Base action whose generic OnInit hook does nothing until subclasses override it to take spawner
 * data.
 */
using UnityEngine;

/*作用：
 * 需要从生成者哪里得到初始化数值的对象，需要复写该类中的函数
 * 最初是为了实现弹壳之类的对象，拥有不同于静态对象的初始化顺序而编写，使其获取生成时初始化时拥有来自生成者的数据
 */
public class GizmosAct_BasicOnInitFunction : BasicGizmosAction
{
    public virtual void OnInit<T>(T CallingSource)
    {

    }
}
