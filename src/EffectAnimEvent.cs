using Pixeye.Unity;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Links an animation to the effect set by InitRelative, so the animation's end event makes that
/// effect disappear and a generic event calls its NoneParaFun01. Both events do nothing until an
/// effect is linked.
/// </summary>
public class EffectAnimEvent : MonoBehaviour
{
    [HideInInspector] public EffectAnimObj RelativeEffect;

    public virtual void InitRelative(EffectAnimObj effect)
    {
        RelativeEffect = effect;
    }

    public void OnAnimEnd()
    {
        if (RelativeEffect == null)
        {
            return;
        }
        RelativeEffect.DisappearSelf();
    }

    public void NoneParaFun01()
    {
        if (RelativeEffect == null)
        {
            return;
        }
        RelativeEffect.NoneParaFun01();
    }
}
