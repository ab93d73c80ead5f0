// Input over Rewired player 0 (the device in use follows the last one touched) and the UI text table's language change.
using Rewired;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class InputAndTextTests : EngineTest
    {
        [Fact]
        public void InputDeviceFollowsTheLastControllerUsed()
        {
            var input = new GameObject("InputManager").AddComponent<InputManager>();
            int changes = 0;
            // Each switch of input device raises this event once, so the count should end at 2:
            // one for the joystick and one for the keyboard.
            input.OnSubTypeChange += () => changes++;
            Frames(1);

            ReInput.SetButton("Fire", true, ControllerType.Joystick);
            Frames(1);
            Assert.Equal(InputManager.TypeOfInputEquipment.Controller, input.InputEquipmentType);
            // Releasing the button leaves the keyboard axis as the only input still held over the
            // following frames.
            ReInput.SetButton("Fire", false, ControllerType.Joystick);

            // While switching is disabled, keyboard input leaves the device type on Controller.
            // The axis stays at 1, so the switch happens on the first frame after switching is
            // enabled again.
            InputManager.AbleToChangeInputGearType = false;
            ReInput.SetAxis("Horizontal", 1f, ControllerType.Keyboard);
            Frames(1);
            Assert.Equal(InputManager.TypeOfInputEquipment.Controller, input.InputEquipmentType);
            InputManager.AbleToChangeInputGearType = true;
            Frames(1);
            Assert.Equal(InputManager.TypeOfInputEquipment.KeyboardAndMouse, input.InputEquipmentType);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void LanguageChangeRefillsTheTextsAndTellsTheUI()
        {
            var text = UITextManager.Instance;
            int raised = 0;
            text.OnLangChangeEvent += () => raised++;

            UITextManager.LangChange(UITextManager.LangSelect.Chinese);
            Assert.Equal("开始游戏", UITextManager.TitlePage_StartGame);
            // Each row from the text table is indexed by the language's enum value plus one.
            Assert.Equal("进入右侧的房间", text.GetUITextDataByID(170808)[(int)UITextManager.LangSelect.Chinese + 1]);

            UITextManager.LangChange(UITextManager.LangSelect.English);
            Assert.Equal("Start game", UITextManager.TitlePage_StartGame);
            Assert.Equal("Confirm", UITextManager.Confirm);
            // Each LangChange call raises the event once.
            Assert.Equal(2, raised);
            // An ID that is not in the table returns null instead of throwing.
            Assert.Null(text.GetUITextDataByID(999999));
        }
    }
}
