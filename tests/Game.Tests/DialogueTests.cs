// An NPC's dialogue graph walked by DialogManager: a receive node asks the NPC's listener, which picks the branch shown.
using System.Collections.Generic;
using GraphSpace;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    public class DialogueTests : LevelTest
    {
        [Fact]
        public void BlacksmithDialogueBranchesOnTheCashItsListenerChecks()
        {
            // Both are filled in by the load's setup action, which builds the dialogue box and the
            // blacksmith NPC.
            DialogueContainer box = null;
            NPCShieldBlackSmith smith = null;
            LoadMainLevel(() =>
            {
                box = Make<DialogueContainer>(depth: 0);
                smith = Make<NPCShieldBlackSmith>("Blacksmith", depth: 0);
            });
            var currency = CurrencyMng.CurrencyMngIns;
            // The first node sends its event to the NPC's listener and follows the value the
            // listener answers: "True" goes to node 1, "False" to node 2.
            var ask = Node<ReceiveNode>();
            ask.EventName = "NPCShieldBlackSmithCheckCash";
            ask.Values = new List<ReceiveValueClass> { new ReceiveValueClass { Value = "True", NextNode = 1 }, new ReceiveValueClass { Value = "False", NextNode = 2 } };
            // Nodes by index: 0 is the check, 1 is "Deal.", 2 is "Come back with 50 metal."; each
            // talk graph supplies its single node.
            smith.RelDialogueGraph = Graph(ask, Talk("Deal.").Nodes[0], Talk("Come back with 50 metal.").Nodes[0]);
            // These are the blacksmith's private fields: cash is checked in synthetic metal, and
            // 50 of it is needed.
            Set(smith, "m_CurrencyType", CurrencyMng.TypeOfCurrency.SyntheticMetal);
            Set(smith, "m_Cost", 50);
            // 10 is below the cost of 50, so the check answers False and node 2 is shown.
            currency.SynMetalNum = 10;

            smith.ActiveNPC();
            smith.StartMyDialogue();
            Frames(2);
            Assert.True(DialogManager.IsInDialog);
            Assert.Equal("Come back with 50 metal.", box.Comment.text);
            Assert.Equal("Blacksmith", box.TalkerName.text);

            // Submit at the last node ends the dialogue and clears the box's text.
            Press("Submit");
            Assert.False(DialogManager.IsInDialog);
            Assert.Equal("", box.Comment.text);

            // 60 is over 50, so the check answers True and the talk reaches "Deal.".
            currency.SynMetalNum = 60;
            smith.StartMyDialogue();
            Frames(2);
            Assert.Equal("Deal.", box.Comment.text);
            // Interact ends the dialogue as Submit does.
            Press("Interact");
            Assert.False(DialogManager.IsInDialog);
        }

        // The dialogue box, hidden until a talk, with its choice boxes for a talk's options.
        [Fact]
        public void TalkShowsTheBoxAndItsOptionsOnTheChoiceBoxes()
        {
            DialogueContainer box = null;
            BasicNPC vendor = null;
            // There are three choice boxes but only two options, so the third stays hidden.
            var choices = new DialogueChoiceBox[3];
            LoadMainLevel(() =>
            {
                box = Make<DialogueContainer>(depth: 0);
                for (int i = 0; i < choices.Length; i++)
                {
                    var go = new GameObject("Choice" + i, typeof(RectTransform));
                    go.transform.SetParent(box.transform, false);
                    // Each choice box starts hidden; the talk shows as many as it has options.
                    go.SetActive(false);
                    Fill(choices[i] = go.AddComponent<DialogueChoiceBox>(), 0);
                }
                // The box itself starts hidden, so the assert shows that the talk opened it.
                box.gameObject.SetActive(false);
                vendor = Make<BasicNPC>("Vendor", depth: 0);
            });
            var ask = Node<OptionNode>();
            ask.Options.Add(new OptionNode.Option { Text = "Buy", NextNode = 1 });
            ask.Options.Add(new OptionNode.Option { Text = "Leave", NextNode = 2 });
            vendor.RelDialogueGraph = Graph(ask, Talk("Deal.").Nodes[0], Talk("Bye.").Nodes[0]);

            vendor.StartMyDialogue();
            Frames(2);
            Assert.True(box.gameObject.activeSelf);
            Assert.Equal("Buy", choices[0].RelText.text);
            Assert.Equal("Leave", choices[1].RelText.text);
            Assert.False(choices[2].gameObject.activeSelf);
            // Submit takes the first option, "Buy", to node 1 and hides the choices.
            Press("Submit");
            Assert.Equal("Deal.", box.Comment.text);
            Assert.False(choices[0].gameObject.activeSelf);
            // Submit on the last node closes the box.
            Press("Submit");
            Assert.False(box.gameObject.activeSelf);

            vendor.StartMyDialogue();
            Frames(2);
            // A left click on the second box picks "Leave"; after a frame, node 2's "Bye." is
            // shown.
            ExecuteEvents.Execute(choices[1].gameObject, new PointerEventData(null) { button = PointerEventData.InputButton.Left }, ExecuteEvents.pointerClickHandler);
            Frames(1);
            Assert.Equal("Bye.", box.Comment.text);
            Press("Submit");
            Assert.False(DialogManager.IsInDialog);
        }
    }
}
