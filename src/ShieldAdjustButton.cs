/*
 * A custom button that adds sounds. It plays the shield press sound on click, and the common enter
 * sound on pointer enter or, under controller input, on selection. Each sound plays after the base
 * handler and only if the button is active and interactable.
 */
using UnityEngine.EventSystems;

public class ShieldAdjustButton : CustomButton
{
    /// <summary>
    /// 手柄按键模式下选中时 执行的行为
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnSelect(BaseEventData eventData)
    {
        // Under keyboard and mouse, selection events are ignored entirely, including the base
        // handling.
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            base.OnSelect(eventData);
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIEnter);
        }
    }

    /// <summary>
    /// 点击时 执行的行为
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        if (!IsActive() || !IsInteractable())
        {
            return;
        }
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.ShieldBtnPress);
    }

    /// <summary>
    /// 指针进入时 执行的行为
    /// </summary>
    /// <param name="eventData"></param>
    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        if (!IsActive() || !IsInteractable())
        {
            return;
        }
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIEnter);
    }
}
