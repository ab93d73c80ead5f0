// The title screen and its settings: the settings file under the data folder, defaults when it is missing, input on the title,
// key binding, continuing a saved run.
using System.IO;
using System.Reflection;
using MMMobile;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class TitleAndSettingsTests : EngineTest
    {
        /// <summary>
        /// The title manager, key binding page and audio manager, set again on each LoadTitle so
        /// that the fields always point into the current scene.
        /// </summary>
        TitleInterfaceMng m_Title;
        KeyBindMenu m_KeyBind;
        AudioManager m_Audio;

        /// <summary>
        /// Settings file under the data folder. The settings tests write it before loading the
        /// title, or read it afterwards.
        /// </summary>
        string SettingFile => Path.Combine(DataDir, "GameSetting", "MMGameSetting.sav");

        /// <summary>
        /// Builds the title scene from its managers. The callback runs inside the scene setup after
        /// every component is made, so a test can change them before the first frames. The two
        /// frames afterwards let start-up read or write the settings.
        /// </summary>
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
                Make<MidwaySaveManager>();
                m_Title = Make<TitleInterfaceMng>();
                // The lost-progress dialog is shown by scaling. Starting at zero lets the continue
                // test see it open when its scale becomes one.
                m_Title.ProcessLostPanel.transform.localScale = Vector3.zero;
                // The settings' key binding page, closed; its rows are made from a key field and a label prefab.
                m_KeyBind = Make<KeyBindMenu>();
                m_KeyBind.ButtonPrefab = EngineLoop.CreatePrefab("KeyField", typeof(RectTransform), typeof(CustomButton));
                Fill(m_KeyBind.ButtonPrefab.GetComponent<CustomButton>(), 0);
                m_KeyBind.TextPrefab = EngineLoop.CreatePrefab("ActionLabel", typeof(RectTransform), typeof(Text));
                m_KeyBind.Btn_ConflictTip.gameObject.SetActive(false);
                m_KeyBind.gameObject.SetActive(false);
                more?.Invoke();
            });
            Frames(2);
        }

        [Fact]
        public void MissingSettingsFileIsWrittenWithDefaults()
        {
            LoadTitle();
            // No settings file existed before this load. Loading the title must write one with the
            // defaults: HUD, battle info, enemy position and camera shake on, and controller off.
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
            // LanguageIndex 1 is expected to select English, and UseController to switch input to
            // a controller.
            var data = new MMArchiveData.GameSettingData { LanguageIndex = 1, ToggleCameraShake = false, UseController = true, IfShowWeaponHUD = true };
            IOHelper.SetData(SettingFile, data);
            LoadTitle();
            Assert.Equal(TotalMMManager.LanguageOfGame.English, TotalMMManager.TotalMMMng.GameLanguage);
            // Both the button's label and UITextManager's static text must already be in English
            // after the two start-up frames.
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
            // Frames for the credits to open before Start is pressed.
            Frames(3);
            Assert.True(m_Title.Cont_Credit.activeSelf);
            ReInput.SetButton("Start", true);
            Frames(1);
            // Start is held for a single frame. The credits must already be closed when that frame
            // ends.
            ReInput.SetButton("Start", false);
            Assert.False(m_Title.Cont_Credit.activeSelf);
        }
    
        [Fact]
        public void KeyBindingRebindsFireRefusesAConflictAndIsKeptAfterARestart()
        {
            LoadTitle();
            m_KeyBind.gameObject.SetActive(true);
            Frames(1);
            // Labels and key fields are built as children in the same order. The index of the
            // label showing Fire's localized name is therefore also the index of Fire's field.
            var labels = m_KeyBind.ActionGroupTransform;
            int row = 0;
            while (labels.GetChild(row).GetComponent<Text>().text != UITextManager.PM_Sec_KeySetting_Fire) row++;
            var fireField = m_KeyBind.FieldGroupTransform.GetChild(row).GetComponent<CustomButton>();
            // Fire starts bound to the left mouse button.
            Assert.Equal("Mouse0", fireField.RelText.text);

            // Clicks the Fire field, waits ten frames for it to listen, then holds the key for two
            // frames and releases it for two more.
            void Bind(KeyCode key)
            {
                ExecuteEvents.Execute(fireField.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                Frames(10);
                Input.SetKey(key, true);
                Frames(2);
                Input.SetKey(key, false);
                Frames(2);
            }

            // The page is left while it waits for a key, then opened again: the field listens anew.
            ExecuteEvents.Execute(fireField.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Frames(10);
            Assert.True(m_KeyBind.WaitInputTip.activeSelf);
            // The page is closed while the field is still waiting for a key, then opened again.
            m_KeyBind.gameObject.SetActive(false);
            Frames(1);
            m_KeyBind.gameObject.SetActive(true);
            Frames(1);

            Bind(KeyCode.G);
            Assert.False(m_KeyBind.WaitInputTip.activeSelf);
            // The action map now binds Fire to G, and Armory keeps F.
            Assert.Equal("G", InputManager.Ins.ActionMap["Fire"]);
            Assert.Equal("G", fireField.RelText.text);
            Assert.Equal("F", InputManager.Ins.ActionMap["Armory"]);
            Input.SetKey(KeyCode.G, true);
            // The new binding works at once: holding G reads as Fire.
            Assert.True(InputManager.GetButton("Fire"));
            Input.SetKey(KeyCode.G, false);

            // F is Armory's: the conflict tip shows and Fire keeps G.
            Bind(KeyCode.F);
            Assert.True(m_KeyBind.Btn_ConflictTip.gameObject.activeSelf);
            Assert.Equal("G", fireField.RelText.text);
            Input.SetKey(KeyCode.F, true);
            // The refused binding does not fire with F either.
            Assert.False(InputManager.GetButton("Fire"));
            Input.SetKey(KeyCode.F, false);

            // Resetting the engine and loading the title again acts as a restart, so G must come
            // back from the saved settings.
            EngineLoop.Reset();
            LoadTitle();
            Assert.Equal("G", InputManager.Ins.ActionMap["Fire"]);
        }

        [Fact]
        public void ContinueShowsWithASaveOfThisVersionAndContinuesTheRun()
        {
            // An empty LoadingScene is registered so that continuing has a scene to switch to.
            SceneManager.RegisterScene("LoadingScene", () => { });
            LoadTitle();
            // The save takes the manager's own version, so the title treats it as a save of this
            // version.
            var save = new MidwaySaveManager.MidwaySaveData { HardLv = 1, MidwaySaveVer = TotalMMManager.TotalMMMng.MidwaySaveVersion };
            IOHelper.SetData(Path.Combine(DataDir, "Save", "Mid.sav"), new SaveDataContainer(save));
            m_Title.ShowTitle(); // the title logo clip's event
            // Seventy frames for the title to finish appearing; the Continue button is checked
            // only after that.
            Frames(70);
            Assert.True(m_Title.Btn_Continue.gameObject.activeSelf);

            // Starting anew with a run saved asks first.
            m_Title.BtnFunc_StartGame();
            // The dialog is scaled up to ask first. One frame later the scene is still TestScene,
            // so starting anew has not yet left the title.
            Assert.Equal(Vector3.one, m_Title.ProcessLostPanel.transform.localScale);
            Frames(1);
            Assert.Equal("TestScene", SceneManager.GetActiveScene().name);

            // Continuing switches to the loading scene and marks the run as started by continuing.
            m_Title.ContinueGame();
            Frames(1);
            Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
            Assert.True(TotalMMManager.StartByContinue);
            Assert.Equal(TotalMMManager.GameBaseScene.LoadingScene, TotalMMManager.TotalMMMng.CurBaseScene);
        }

        [Fact]
        public void ResolutionConfirmedOnTheGraphicsPageIsAppliedSavedAndRestoredOnTheNextStart()
        {
            LoadTitle();
            var menu = m_Title.OptionInterface;
            m_Title.OpenOption();
            // Opens the graphics page, whose resolution selector is used below.
            ExecuteEvents.Execute(menu.Btn_GraphSetting.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            var selector = menu.SubPage_GraphSettingRoot.ResolutionSelector;
            // The option is chosen by its text, so the test does not depend on where 1280 x 720
            // sits in the list.
            selector.value = selector.options.FindIndex(o => o.text == "1280 x 720");
            ExecuteEvents.Execute(menu.Btn_Comfirm.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            // Confirming applies the resolution at once and writes it to the settings file as
            // text.
            Assert.Equal((1280, 720), (Screen.width, Screen.height));
            var saved = (MMArchiveData.GameSettingData)IOHelper.GetData(SettingFile, typeof(MMArchiveData.GameSettingData));
            Assert.Equal("1280 x 720", saved.ResolutionStr);

            EngineLoop.Reset();
            // After a restart, both the screen and the selector's caption show the saved
            // resolution.
            LoadTitle();
            Assert.Equal((1280, 720), (Screen.width, Screen.height));
            Assert.Equal("1280 x 720", m_Title.OptionInterface.SubPage_GraphSettingRoot.ResolutionSelector.captionText.text);

            // A saved resolution that names none is ignored: the screen keeps its size.
            saved.ResolutionStr = "native";
            IOHelper.SetData(SettingFile, saved);
            EngineLoop.Reset();
            LoadTitle();
            // The reset screen is 1920 x 1080, and the unknown saved value leaves it that way.
            Assert.Equal((1920, 1080), (Screen.width, Screen.height));
        }

        [Fact]
        public void TitleMusicStartsAtTheSetVolumeAndFollowsTheVolumeButtons()
        {
            // Master volume 1 and music 0.5; the title music is expected to play at 0.5.
            IOHelper.SetData(SettingFile, new MMArchiveData.GameSettingData { TotalVolume = 1f, MusicVolume = 0.5f, SEVolume = 1f });
            var bgm = EngineLoop.CreatePrefab("BGM_Title", typeof(AudioSource), typeof(MusicObj));
            var music = bgm.GetComponent<MusicObj>();
            music.MyAS = bgm.GetComponent<AudioSource>();
            music.MyAS.clip = Resources.Load<AudioClip>("Audio/BGM_Title");
            LoadTitle(() =>
            {
                m_Audio.BGM_Title = bgm;
                // Both are cleared before start-up so that the check below sees that no music is
                // playing yet.
                m_Audio.CurPlayingBGM = m_Audio.CurSubBGM = null; // hidden in the inspector: set at run time only
                var musicLow = m_Title.OptionInterface.SubPage_SoundSettingRoot.MusicVolButton_Low;
                musicLow.AdjustingType = SoundVolButton.TypeOfAdjusting.Lower;
                musicLow.SoundClass = SoundVolButton.ClassOfAdjustSound.MusicVolume;
                // Sets the private m_AudioData field through reflection to a new, empty
                // AudioDatabase.
                typeof(AudioManager).GetField("m_AudioData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m_Audio, ScriptableObject.CreateInstance<AudioDatabase>());
            });
            // Nothing plays right after loading. The title music is expected by frame 305.
            Assert.Null(m_Audio.CurPlayingBGM);
            Frames(305);
            Assert.Equal(AudioManager.TypeOfBGM.Title, m_Audio.CurBGMType);
            Assert.Equal(0.5f, m_Audio.CurPlayingBGM.MyAS.volume, 4);

            m_Title.OpenOption();
            ExecuteEvents.Execute(m_Title.OptionInterface.Btn_SoundSetting.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            var sound = m_Title.OptionInterface.SubPage_SoundSettingRoot;
            // One press on the music lower button lowers the music by one step, from 0.5 to 0.49.
            ExecuteEvents.Execute(sound.MusicVolButton_Low.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            Assert.Equal(0.49f, m_Audio.CurPlayingBGM.MyAS.volume, 4);
            // The master volume is already full: its raise button leaves the music as it is.
            ExecuteEvents.Execute(sound.TotalVolButton_High.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            Assert.Equal(0.49f, m_Audio.CurPlayingBGM.MyAS.volume, 4);
        }
    }
}
