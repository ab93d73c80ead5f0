// Death and return: the robot's death in a run, the curtain's death show, the trade panel keeping a random talent, back to the hall.
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class DeathAndReturnTests : HallTest
    {
        [Fact]
        public void DeathCountsOffersTheInstalledRandomTalentsKeepsTheChosenOneAndReturnsToTheHall()
        {
            // The curtain is set inside the load's setup action so the test can drive the scene's
            // curtain by hand after the load.
            SceneCurtainCtrl curtain = null;
            LoadHall(() =>
            {
                TalentPoolContent(20001, 21001);
                Fill(curtain = Object.FindObjectOfType<SceneCurtainCtrl>(), 1);
                var data = Make<PlayerExtraData>(depth: 0);
                // One trade, costing 2. The hold on a trade button later takes the emblems from 5
                // to 3.
                var values = new Lorbebex.SerializableDictionary<string, DataNode<float>> { ["DeathLoop_TradeNum"] = new DataNode<float>(1, 1), ["DeathLoop_TradeCost"] = new DataNode<float>(2, 2) };
                Set(data, "m_StringToFloat", values);
                Make<EffectLoader>(depth: 0);
                Make<DataPreLoad>(depth: 0).enabled = false; // the loading scene's, its loading done there
                Make<LevelAdjuster>(depth: 0);
                Make<PlayerAimPos>(depth: 0);
                Make<MidwaySaveManager>(depth: 0);
                Fill(Object.FindObjectOfType<LootManager>().LootInfoMng.GoodsPanel.AddComponent<GoodsSellPanel>(), 1);
            });
            var tradeButton = EngineLoop.CreatePrefab("DeathTradeSelectBtn", typeof(RectTransform), typeof(DeathTradeSelectBtn)).GetComponent<DeathTradeSelectBtn>();
            Fill(tradeButton, 0);
            var trade = EngineLoop.CreatePrefab("DeathTradeSelectPanel", typeof(RectTransform), typeof(DeathTradeSelectPanel)).GetComponent<DeathTradeSelectPanel>();
            Fill(trade, 1);
            Labels(trade);
            trade.PAbBtnPre = tradeButton.gameObject;
            DataPreLoad.DeathTradeRes = ScriptableObject.CreateInstance<DeathTradeUIResource>();
            DataPreLoad.DeathTradeRes.DeathTradeSelectPanelPre = trade.gameObject;
            DataPreLoad.PAbIconData = ScriptableObject.CreateInstance<PAbIconDatabase>();
            var scanLine = EngineLoop.CreatePrefab("TalentLine", typeof(RectTransform), typeof(ImageTextBox)).GetComponent<ImageTextBox>();
            Fill(scanLine, 0);
            Lab.ScanInfoManager.TalentBoxPre = scanLine.gameObject;
            Robot.DeathEffect01 = Robot.DeathEffect02 = EngineLoop.CreatePrefab("DeathBoom", typeof(EffectAnimObj));
            // Each random talent's box is loaded from its pool folder (General for 20001, HeatDiss
            // for 21001) and activated, so two talents are installed before the death.
            foreach (int id in new[] { 20001, 21001 })
            {
                var box = Resources.Load<GameObject>("UI/TalentPool/RandomPool/" + (id == 20001 ? "General" : "HeatDiss") + "/RanPAbBox_" + id).GetComponent<BasicTalentPAbBoxUI>();
                Fill(box, 0);
                box.RelativePAbID = id;
                Lab.TalentPoolManager.ActiveRandomTalent(id);
            }
            Assert.Equal(2, Lab.TalentPoolManager.InstalledRandomPAbList.Count);
            AudioManager.AudioMngIns.SE_PlayerDead = Sound<SoundEffectObj>();
            Robot.RelativeDungRoom = new GameObject("NormalRoom").AddComponent<DungeonRoom>(); // the room of the run it dies in
            // This is the count before the death; the fatal hit must raise it by exactly one.
            int deaths = DeathLoopManager.DeadCountSinceLastCompleteGame;

            // 9999 structure-only damage kills the robot outright.
            Robot.GetHittedJudgement(this, BasicAvatar.TypeOfDmgOrHeal.OnlyStruct, 9999, Vector3.zero, false);
            Assert.Equal(deaths + 1, DeathLoopManager.DeadCountSinceLastCompleteGame);
            // The curtain's later steps follow these clip ends, so each end is called by hand
            // after the frames that reach it.
            Frames(150);
            curtain.UIEffect_PDeathBoomLine.FuncOnAnimEnd(); // the clips' ends
            Frames(30);
            curtain.UIEffect_PDeathFinalBoom.FuncOnAnimEnd();
            curtain.UIEffect_PlayerUpload.FuncOnAnimEnd();
            Frames(2);
            var panel = DeathTradeSelectPanel.Instance;
            // There is one button per installed random talent, two in all.
            var offered = panel.GetComponentsInChildren<DeathTradeSelectBtn>();
            Assert.Equal(2, offered.Length);
            CurrencyMng.CurrencyMngIns.HammondEmblemNum = 5;
            // Holding the second button for 1 keeps its talent, 21001, and pays the trade cost: 5
            // − 2 = 3 emblems.
            Hold(offered[1], 1);
            Assert.Equal(3, CurrencyMng.CurrencyMngIns.HammondEmblemNum);
            // Start leaves the panel, which clears its instance.
            Press("Start");
            Assert.Null(DeathTradeSelectPanel.Instance);
            // The death loop's midway save data maps each kept talent ID to its level; only 21001
            // is in it.
            var kept = DeathLoopManager.Instance.ExtractMidway().Unbox<DeathLoopManager.DeathLoopSaveData>().KeptPAbIdToLv;
            Assert.Equal(new[] { 21001 }, kept.Keys);
            // These frames cover the return to the hall: the game is then at the born place and
            // ongoing, with the robot at (3, −2, 0).
            Frames(300);
            Assert.Equal(MainLevelScene.PartOfGame.AtBornPlace, Level.GamePart);
            Assert.Equal(MainLevelScene.GameTotalState.Ongoing, Level.GameState);
            Assert.Equal(new Vector3(3, -2, 0), Robot.transform.position);
            // back in the hall, the kept talent is installed again at its level, once
            var back = Assert.Single(Lab.TalentPoolManager.InstalledRandomPAbList);
            Assert.Equal((21001, kept[21001]), (back.RelativePAbID, back.CurPAbLevel));
            // The kept map is emptied once the talent is reinstalled, which is why it is installed
            // only once.
            Assert.Empty(DeathLoopManager.Instance.ExtractMidway().Unbox<DeathLoopManager.DeathLoopSaveData>().KeptPAbIdToLv);
        }
    }
}
