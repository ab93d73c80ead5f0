// Menus and tools: the Excel import, the camera shake, the cheat panel.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// This class derives from LevelTest, so it can use LoadMainLevel and add its own objects in
    /// that method's callback.
    /// </summary>
    public class MenuTests : LevelTest
    {
        // A workbook of one sheet, as Excel writes it (inline strings; a number cell holds a number).
        static void WriteXlsx(string path, params string[][] rows)
        {
            // Each key is a path inside the zip, and together the five parts form a minimal
            // package. The content types and root relationships lead to the workbook, which names
            // one sheet that its own relationships point at sheet1.xml. Rows are numbered from 1,
            // and a cell's reference is the letter 'A' plus its column index, then the row number.
            // For example, "12" in the third column of the second row becomes <c
            // r="C2"><v>12</v></c>. An empty string writes no cell at all, so a blank row stays an
            // empty <row>.
            var parts = new Dictionary<string, string>
            {
                ["[Content_Types].xml"] = "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>",
                ["_rels/.rels"] = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
                ["xl/workbook.xml"] = "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Leaf\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
                ["xl/_rels/workbook.xml.rels"] = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
                ["xl/worksheets/sheet1.xml"] = "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>"
                    + string.Concat(rows.Select((row, r) => $"<row r=\"{r + 1}\">" + string.Concat(row.Select((v, c) =>
                        v == "" ? "" : double.TryParse(v, out _) ? $"<c r=\"{(char)('A' + c)}{r + 1}\"><v>{v}</v></c>"
                        : $"<c r=\"{(char)('A' + c)}{r + 1}\" t=\"inlineStr\"><is><t>{v}</t></is></c>")) + "</row>"))
                    + "</sheetData></worksheet>",
            };
            // With "using var", the archive is disposed when the method ends, which completes the
            // zip file. Each StreamWriter is disposed before the next CreateEntry, because Create
            // mode allows only one open entry at a time.
            using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
            foreach (var part in parts)
                using (var w = new StreamWriter(zip.CreateEntry(part.Key).Open()))
                    w.Write(part.Value);
        }

        [Fact]
        public void ExcelSheetReadsIntoRowsOfTheAskedType()
        {
            string path = Path.Combine(DataDir, "EnhanceLeaf.xlsx");
            // The first row supplies the field names. The blank third row is expected to be
            // skipped, which is why the import yields two rows and not three.
            WriteXlsx(path,
                new[] { "Name", "Description", "InstallCost", "NodeMaxLevel", "EffectValue" },
                new[] { "Armor,装甲", "Shield up,护盾提升", "12", "3", "0.1,0.25" },
                new[] { "", "", "", "", "" },
                new[] { "Engine", "", "8", "1", "5" });
            var logged = new List<string>();
            // Only error-level messages are collected. The handler is removed in the finally
            // block, so a failed assertion does not leave it attached for later tests.
            Application.LogCallback log = (text, trace, type) => { if (type == LogType.Error) logged.Add(text); };
            Application.logMessageReceived += log;
            try
            {
                var rows = ExcelImporter.ReadExcelFrom(typeof(EnhanceModuleLeafNode), path).Cast<EnhanceModuleLeafNode>().ToArray();
                Assert.Equal(2, rows.Length);
                // Comma-separated cells split into arrays: "Armor,装甲" becomes two strings, and
                // "0.1,0.25" becomes two floats.
                Assert.Equal(new[] { "Armor", "装甲" }, rows[0].Name);
                Assert.Equal(new[] { "Shield up", "护盾提升" }, rows[0].Description);
                Assert.Equal(12, rows[0].InstallCost);
                Assert.Equal(3, rows[0].NodeMaxLevel);
                Assert.Equal(new[] { 0.1f, 0.25f }, rows[0].EffectValue);
                // A single value still becomes an array of one element, and the empty cell below
                // it leaves its array field null.
                Assert.Equal(new[] { 5f }, rows[1].EffectValue);
                Assert.Null(rows[1].Description);
                // RelEnhancement has no column: left at its default, and logged.
                Assert.Null(rows[0].RelEnhancement);
                Assert.Contains("没有对应的 field RelEnhancement", logged);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
        }

        [Fact]
        public void CameraShakesOnlyWhileTheSettingAllowsIt()
        {
            // These variables are assigned inside the scene callback and read after LoadMainLevel
            // returns.
            CameraController cam = null;
            GamePlaySetting page = null;
            LoadMainLevel(() =>
            {
                Make<InputManager>();
                Make<UITextManager>();
                cam = Make<CameraController>("MainCamera", depth: 0);
                // The shake component goes on the camera object the controller holds as MainCam,
                // and it is handed back to the controller as CamShake.
                cam.CamShake = cam.MainCam.gameObject.AddComponent<Thinksquirrel.CShake.CameraShake>();
                Level.MainCamera = cam.gameObject;
                Level.MainCamControl = cam;
                page = Make<GamePlaySetting>(depth: 0);
                // The toggle starts on, so the first shake is allowed to move the camera.
                page.ToggleCameraShake.isOn = true;
            });
            var shake = new GameObject("LandingShake").AddComponent<AbActCameraShake>();
            // Both owner checks are off because this action has no avatar attached to it.
            shake.IfNeedAvaOwner = shake.IfNeedOwnerAlive = false;
            shake.ShakeDirType = AbActCameraShake.SHAKE_DIRECTION_TYPE.FIXED;
            shake.ShakeValueInEachDir = new Vector3(1f, 1f, 0f);
            shake.ShakeSpd = 40f;
            shake.ShakeDis = 0.3f;
            shake.ShakeNum = 8;
            // One frame lets the new components initialise before the action runs.
            Frames(1);

            shake.ReadyToExeAction();
            Frames(2);
            // Two frames into the shake, the camera is already more than 0.1 off its rest
            // position. After 60 more frames it must be back within 1e-4.
            Assert.True(cam.MainCam.transform.localPosition.magnitude > 0.1f);
            Frames(60);
            Assert.True(cam.MainCam.transform.localPosition.magnitude < 1e-4f);

            // A pointer click sent through the event system flips the toggle from on to off, just
            // as a player's click would.
            ExecuteEvents.Execute(page.ToggleCameraShake.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            shake.ReadyToExeAction();
            Frames(2);
            Assert.True(cam.MainCam.transform.localPosition.magnitude < 1e-4f);
        }

        [Fact]
        public void CheatPanelGivesCurrencyAndSetsTheDifficulty()
        {
            TestButtonMng panel = null;
            LoadMainLevel(() =>
            {
                var ui = Make<UIManager>(depth: 0);
                // The ShieldActionManager is added to the UIManager's ShieldActPanel object and
                // filled before the cheat panel is made.
                Fill(ui.ShieldActPanel.AddComponent<ShieldActionManager>(), 1);
                Make<MachineLabUI>(depth: 1);
                Make<LevelAdjuster>(depth: 0);
                panel = Make<TestButtonMng>(depth: 0);
                // Raising the slider's maximum to 5 lets the value of 2.4 set later stay within
                // range.
                panel.Slider_HardLevel.maxValue = 5f;
            });
            Frames(1);
            var currency = CurrencyMng.CurrencyMngIns;
            // The starting amounts are kept so the checks are relative: each call adds 1000 metal,
            // 1000 data or 500 emblems.
            int sm = currency.SynMetalNum, sd = currency.SecDataNum, he = currency.HammondEmblemNum;
            panel.Test_GetSM();
            panel.Test_GetSD();
            panel.Test_GetHE();
            Assert.Equal((sm + 1000, sd + 1000, he + 500), (currency.SynMetalNum, currency.SecDataNum, currency.HammondEmblemNum));
            // Besides the count itself, the UI text for the metal is refreshed by the same call.
            Assert.Equal((sm + 1000).ToString(), UIManager.UIMInstance.SyntheticMetal.text);
            // Past the carrying limit the metal stops at it.
            currency.SynMetalNum = currency.SynMetalMaxLim - 10;
            // Starting 10 below the limit, the 1000-point gain stops at the limit instead of
            // overshooting it by 990.
            panel.Test_GetSM();
            Assert.Equal(currency.SynMetalMaxLim, currency.SynMetalNum);

            // Setting the slider's value is enough to reach both LevelAdjuster and the label: 2.4
            // ends as difficulty 3 in each.
            panel.Slider_HardLevel.value = 2.4f;
            Assert.Equal(3, LevelAdjuster.NormalRoomParam);
            Assert.Equal("难度等级： 3", panel.Lab_HardLevel.text);
        }
    }
}
