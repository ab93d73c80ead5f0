// The title screen and its settings: the settings file under the data folder, defaults when it is missing, input on the title.
using System.IO;
using System.Reflection;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    public class TitleAndSettingsTests : EngineTest
    {
        TitleInterfaceMng m_Title;
        AudioManager m_Audio;

        string SettingFile => Path.Combine(DataDir, "GameSetting", "MMGameSetting.sav");

        void LoadTitle(System.Action more = null)
        {
            LoadScene(() =>
            {
                Make<TotalMMManager>();
                Make<StandardInputModule>("EventSystem");
                Make<InputManager>();
                Make<UITextManager>();
                Make<SettingRecordMng>();
                m_Audio = Make<AudioManager>();
                Make<VirtualCursorManager>();
                Make<BattleInfoShowMng>(depth: 0);
                m_Title = Make<TitleInterfaceMng>();
                more?.Invoke();
            });
            Frames(2);
        }

        [Fact]
        public void MissingSettingsFileIsWrittenWithDefaults()
        {
            LoadTitle();
            var saved = (MMArchiveData.GameSettingData)IOHelper.GetData(SettingFile, typeof(MMArchiveData.GameSettingData));
            Assert.NotNull(saved);
            Assert.True(saved.IfShowWeaponHUD && saved.IfShownBattleInfo && saved.IfShowEnemyPos && saved.ToggleCameraShake);
            Assert.False(saved.UseController);
            Assert.True(TotalMMManager.TotalMMMng.AbleCameraShake);
            Assert.Equal(InputManager.TypeOfInputEquipment.KeyboardAndMouse, InputManager.Ins.InputEquipmentType);
        }

        [Fact]
        public void SavedSettingsAreAppliedOnTheTitle()
        {
            var data = new MMArchiveData.GameSettingData { LanguageIndex = 1, ToggleCameraShake = false, UseController = true, IfShowWeaponHUD = true };
            IOHelper.SetData(SettingFile, data);
            LoadTitle();
            Assert.Equal(TotalMMManager.LanguageOfGame.English, TotalMMManager.TotalMMMng.GameLanguage);
            Assert.Equal("Start game", m_Title.Btn_Start.RelText.text);
            Assert.Equal("Start game", UITextManager.TitlePage_StartGame);
            Assert.False(TotalMMManager.TotalMMMng.AbleCameraShake);
            Assert.Equal(InputManager.TypeOfInputEquipment.Controller, InputManager.Ins.InputEquipmentType);
        }

        [Fact]
        public void CreditsCloseOnTheFramePressingStart()
        {
            LoadTitle();
            m_Title.OpenCredit();
            Frames(3);
            Assert.True(m_Title.Cont_Credit.activeSelf);
            ReInput.SetButton("Start", true);
            Frames(1);
            ReInput.SetButton("Start", false);
            Assert.False(m_Title.Cont_Credit.activeSelf);
        }

        [Fact]
        public void ResolutionConfirmedOnTheGraphicsPageIsAppliedSavedAndRestoredOnTheNextStart()
        {
            LoadTitle();
            var menu = m_Title.OptionInterface;
            m_Title.OpenOption();
            ExecuteEvents.Execute(menu.Btn_GraphSetting.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            var selector = menu.SubPage_GraphSettingRoot.ResolutionSelector;
            selector.value = selector.options.FindIndex(o => o.text == "1280 x 720");
            ExecuteEvents.Execute(menu.Btn_Comfirm.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Assert.Equal((1280, 720), (Screen.width, Screen.height));
            var saved = (MMArchiveData.GameSettingData)IOHelper.GetData(SettingFile, typeof(MMArchiveData.GameSettingData));
            Assert.Equal("1280 x 720", saved.ResolutionStr);

            EngineLoop.Reset();
            LoadTitle();
            Assert.Equal((1280, 720), (Screen.width, Screen.height));
            Assert.Equal("1280 x 720", m_Title.OptionInterface.SubPage_GraphSettingRoot.ResolutionSelector.captionText.text);

            // A saved resolution that names none is ignored: the screen keeps its size.
            saved.ResolutionStr = "native";
            IOHelper.SetData(SettingFile, saved);
            EngineLoop.Reset();
            LoadTitle();
            Assert.Equal((1920, 1080), (Screen.width, Screen.height));
        }

        [Fact]
        public void TitleMusicStartsAtTheSetVolumeAndFollowsTheVolumeButtons()
        {
            IOHelper.SetData(SettingFile, new MMArchiveData.GameSettingData { TotalVolume = 1f, MusicVolume = 0.5f, SEVolume = 1f });
            var bgm = EngineLoop.CreatePrefab("BGM_Title", typeof(AudioSource), typeof(MusicObj));
            var music = bgm.GetComponent<MusicObj>();
            music.MyAS = bgm.GetComponent<AudioSource>();
            music.MyAS.clip = Resources.Load<AudioClip>("Audio/BGM_Title");
            LoadTitle(() =>
            {
                m_Audio.BGM_Title = bgm;
                var musicLow = m_Title.OptionInterface.SubPage_SoundSettingRoot.MusicVolButton_Low;
                musicLow.AdjustingType = SoundVolButton.TypeOfAdjusting.Lower;
                musicLow.SoundClass = SoundVolButton.ClassOfAdjustSound.MusicVolume;
                typeof(AudioManager).GetField("m_AudioData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m_Audio, ScriptableObject.CreateInstance<AudioDatabase>());
            });
            Assert.Null(m_Audio.CurPlayingBGM);
            Frames(305);
            Assert.Equal(AudioManager.TypeOfBGM.Title, m_Audio.CurBGMType);
            Assert.Equal(0.5f, m_Audio.CurPlayingBGM.MyAS.volume, 4);

            m_Title.OpenOption();
            ExecuteEvents.Execute(m_Title.OptionInterface.Btn_SoundSetting.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            var sound = m_Title.OptionInterface.SubPage_SoundSettingRoot;
            ExecuteEvents.Execute(sound.MusicVolButton_Low.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            Assert.Equal(0.49f, m_Audio.CurPlayingBGM.MyAS.volume, 4);
            // The master volume is already full: its raise button leaves the music as it is.
            ExecuteEvents.Execute(sound.TotalVolButton_High.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            Assert.Equal(0.49f, m_Audio.CurPlayingBGM.MyAS.volume, 4);
        }
    }
}
