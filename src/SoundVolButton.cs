/*
 * A volume step button for the sound settings page. Each one is set to raise or lower one of three
 * volumes: total, music or sound effects. A press moves the volume by a fixed 0.01 step. Holding,
 * after a 0.5 second wait, moves it continuously by a rate tied to real frame time. Both paths
 * read the current value from SoundSetting and write it back through that page's Assign methods.
 */
using UnityEngine;
public class SoundVolButton : CustomButton
{
    public enum TypeOfAdjusting
    { 
        Higher,
        Lower
    }
    public enum ClassOfAdjustSound
    {
        TotalVolume,
        MusicVolume,
        SEVolume
    }
    [Tooltip("提高或降低")]
    public TypeOfAdjusting AdjustingType = TypeOfAdjusting.Higher;
    [Tooltip("调整的声音类型")]
    public ClassOfAdjustSound SoundClass = ClassOfAdjustSound.TotalVolume;
    public SoundSetting SettingPage;

    /// <summary>
    /// Step for a single press; 0.01 per press, so a Lower press takes 0.50 to 0.49.
    /// </summary>
    protected float DeltaVolValueOnHold = 0.01f;
    /// <summary>
    /// Sign applied to every step: 1 for Higher, -1 for Lower. Both handlers set it again on every
    /// call.
    /// </summary>
    protected int NegativeParam = 1;

    protected override void Start()
    {
        base.Start();
        OnPointerDownEvent_Confirm += PointerFunc_ConfirmButtonDown;
        OnPointerHoldEvent_Confirm += PointerFunc_ConfirmButtonHoldDown;
        // Set after base.Start(), so this 0.5 second delay before hold events begin is the one in
        // effect.
        m_HoldTriggerWaitTime = 0.5f;
    }
    /// <summary>
    /// Must be called, or SettingPage set in the inspector, before any press; both handlers return
    /// silently, without the sound cue, while it is null.
    /// </summary>
    public void InitSoundVolButton(SoundSetting settingPage)
    {
        SettingPage = settingPage;
    }
    public void PointerFunc_ConfirmButtonDown()
    {
        if (SettingPage == null) return;
        AudioManager.PlaySoundEffectWithoutSameParam(AudioManager.AudioData.ChangeValue);
        switch (AdjustingType)
        {
            case TypeOfAdjusting.Higher:
                NegativeParam = 1;
                break;
            case TypeOfAdjusting.Lower:
                NegativeParam = -1;
                break;
            default:
                break;
        }
        switch (SoundClass)
        {
            case ClassOfAdjustSound.TotalVolume:
                SettingPage.AssignTotalVolume(SettingPage.TotalVolumeV + DeltaVolValueOnHold * NegativeParam);  //默认按钮乘搭法匹配正负值
                break;
            case ClassOfAdjustSound.MusicVolume:
                SettingPage.AssignMusicVolume(SettingPage.MusicVolumeV + DeltaVolValueOnHold * NegativeParam);
                break;
            case ClassOfAdjustSound.SEVolume:
                SettingPage.AssignSEVolume(SettingPage.SEVolumeV + DeltaVolValueOnHold * NegativeParam);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Moves 0.1 per second of holding, scaled by Time.unscaledDeltaTime so it also works while the
    /// game's time scale is zero. At 60 fps each frame adds about 0.1 × 0.0167 ≈ 0.0017.
    /// </summary>
    public void PointerFunc_ConfirmButtonHoldDown()
    {
        if (SettingPage == null) return;
        AudioManager.PlaySoundEffectWithoutSameParam(AudioManager.AudioData.ChangeValue);
        switch (AdjustingType)
        {
            case TypeOfAdjusting.Higher:
                NegativeParam = 1;
                break;
            case TypeOfAdjusting.Lower:
                NegativeParam = -1;
                break;
            default:
                break;
        }
        switch (SoundClass)
        {
            case ClassOfAdjustSound.TotalVolume:
                SettingPage.AssignTotalVolume(SettingPage.TotalVolumeV + 0.1f * NegativeParam * Time.unscaledDeltaTime); //长按改为10%速度调整
                break;
            case ClassOfAdjustSound.MusicVolume:
                SettingPage.AssignMusicVolume(SettingPage.MusicVolumeV + 0.1f * NegativeParam * Time.unscaledDeltaTime);
                break;
            case ClassOfAdjustSound.SEVolume:
                SettingPage.AssignSEVolume(SettingPage.SEVolumeV + 0.1f * NegativeParam * Time.unscaledDeltaTime);
                break;
            default:
                break;
        }
    }
}
