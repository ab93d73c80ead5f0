using UnityEngine;
/// <summary>
/// 特效动画事件
/// </summary>
public class UIEffectAnimEvent : MonoBehaviour
{
    [HideInInspector]
    public UIEffectObj MyUIEffectObj; //织物动画的关联UI对象

    /// <summary>
    /// 初始指定关联的UI对象
    /// </summary>
    public void AssginRelativeObj(UIEffectObj obj)
    {
        // Must be called before the clip ends, since OnEffectAnimEnd calls into this object.
        MyUIEffectObj = obj;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// 特效动画结束
    /// </summary>
    public void OnEffectAnimEnd()
    {
        MyUIEffectObj.FuncOnAnimEnd();
    }
}
