/*
 * Base component for range effects: it stores whichever avatar, equipment or automata reference
 * its InitData methods receive, and leaves trigger enter, trigger exit and OnDisableSelf as empty
 * virtual hooks for subclasses to fill in.
 */
using UnityEngine;

public class BasicRangeEffect : MonoBehaviour
{
    protected BasicAvatar RelativeAva;
    protected Equipment RelativeEquipment;
    protected Automata RelativeAutomata;

    public virtual void InitDataByAva(BasicAvatar ava)
    {
        RelativeAva = ava;
    }

    public virtual void InitDataByEquipment(Equipment e)
    {
        RelativeEquipment = e;
    }

    public virtual void InitDataByAm(Automata am)
    {
        RelativeAutomata = am;
    }

    protected virtual void OnTriggerEnter(Collider other)
    {

    }

    protected virtual void OnTriggerExit(Collider other)
    {

    }

    //!!假如在OnTriggerExit方法体中要处理的内容有依赖到Component的存在, 先在此处禁用时就进行脱离
    public virtual void OnDisableSelf()
    {

    }

}
