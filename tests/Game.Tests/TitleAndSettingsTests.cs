// The title screen and its settings: the settings file under the data folder, defaults when it is missing, input on the title.
using System.IO;
using Rewired;
using Xunit;

namespace Game.Tests
{
    public class TitleAndSettingsTests : EngineTest
    {
        TitleInterfaceMng m_Title;

        string SettingFile => Path.Combine(DataDir, "GameSetting", "MMGameSetting.sav");

        void LoadTitle()
        {
            LoadScene(() =>
            {
                Make<TotalMMManager>();
                Make<StandardInputModule>("EventSystem");
                Make<InputManager>();
                Make<UITextManager>();
                Make<SettingRecordMng>();
                Make<AudioManager>();
                Make<VirtualCursorManager>();
                Make<BattleInfoShowMng>(depth: 0);
                m_Title = Make<TitleInterfaceMng>();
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
    }
}
