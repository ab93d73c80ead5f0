/*
 * A selectable volume row: when selected it registers with its SoundSetting page and plays the UI
 * enter sound, and VolUp/VolDown trigger its increase or decrease button as a confirm press would.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SoundSelecter : Selectable
{
    [Tooltip("音量增加按钮")]
    public SoundVolButton Btn_AddVol;
    [Tooltip("音量减小按钮")]
    public SoundVolButton Btn_ReduceVol;
    [Tooltip("")]
    public SoundSetting SettingPage;

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        SettingPage.UpdateCurSelect(this);
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIEnter);
    }

    public void VolUp()
    {
        Btn_AddVol.PointerFunc_ConfirmButtonDown();
    }

    public void VolDown()
    {
        Btn_ReduceVol.PointerFunc_ConfirmButtonDown();
    }
}
