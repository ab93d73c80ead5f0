/*
 * Runs a dialogue graph node by node in a coroutine owned by the talking NPC, showing lines and
 * choices on the scene's DialogueContainer. StartNPCDialog bumps m_Session before each run, and
 * RunGraph exits when the session changes, so a dialog started from inside an event replaces the
 * running one. Receive nodes fire an event and read back the branch that a handler writes through
 * FinishReceive during that same call. An index of -1, or any index outside the node list, ends
 * the dialog and calls the NPC's OnTalkEnd.
 */
using System.Collections;
using GraphSpace;
using PlayTextSupport;
using UnityEngine;

/// <summary>
/// 对话管理：按对话图逐节点进行，台词显示在场景里的 DialogueContainer 上，选项显示在其下的 DialogueChoiceBox 上
/// </summary>
public static class DialogManager
{
    public static bool IsInDialog { get; private set; }

    private static DialogueGraph m_Graph;
    private static BasicNPC m_NPC;
    private static DialogueContainer m_Box;
    private static Coroutine m_Coro;
    private static int m_Session;
    /// <summary>
    /// -1 means no branch was chosen; it stays -1 if no handler answers, and that ends the dialog.
    /// </summary>
    private static int m_ReceivedNext = -1;
    /// <summary>
    /// The option index clicked on screen, or -1 while none has been clicked.
    /// </summary>
    private static int m_ClickedOption = -1;

    public static void StartNPCDialog(DialogueGraph _graph, BasicNPC _npc, Sprite _icon = null)
    {
        if (_graph == null || _npc == null)
        {
            return;
        }
        if (m_Coro != null && m_NPC != null)
        {
            // The coroutine belongs to the previous NPC's MonoBehaviour, so it has to be stopped
            // there.
            m_NPC.StopCoroutine(m_Coro);
        }
        m_Graph = _graph;
        m_NPC = _npc;
        IsInDialog = true;
        // The true argument includes inactive objects, because EndDialog deactivates the container
        // between dialogs.
        m_Box = Object.FindObjectOfType<DialogueContainer>(true);
        if (m_Box != null)
        {
            m_Box.gameObject.SetActive(true);
        }
        ChangeNPCIcon(_icon);
        m_Coro = _npc.StartCoroutine(RunGraph(++m_Session));
    }

    public static void ChangeNPCIcon(Sprite _icon)
    {
        if (m_Box != null && m_Box.TalkerHeadIcon != null)
        {
            m_Box.TalkerHeadIcon.sprite = _icon;
        }
    }

    //接收节点的分支由代码选定
    internal static void FinishReceive(int _nextNode)
    {
        m_ReceivedNext = _nextNode;
    }

    //点击选项框
    internal static void ChooseOption(int _index)
    {
        m_ClickedOption = _index;
    }

    private static IEnumerator RunGraph(int _session)
    {
        DialogueGraph _graph = m_Graph;
        int _idx = 0;
        while (_idx >= 0 && _idx < _graph.Nodes.Count)
        {
            DialogueBaseNode _node = _graph.Nodes[_idx];
            if (_node == null)
            {
                break;
            }
            int _next = _node.NextNode;
            if (_node is DialogueNode _talk)
            {
                foreach (string _line in _talk.Dialogue)
                {
                    ShowText(_graph.GetProfile().ReplaceText(_line, GetLangIdx()));
                    yield return WaitConfirm();
                }
            }
            else if (_node is OptionNode _option && _option.Options.Count > 0)
            {
                int _sel = 0;
                m_ClickedOption = -1;
                ShowOptions(_graph, _option, _sel);
                // Waits one frame so the confirm press that closed the previous line is not read
                // as choosing an option.
                yield return null;
                while (!IsConfirmDown() && m_ClickedOption < 0)
                {
                    int _move = (InputManager.GetButtonDown("DPadDown") ? 1 : 0) - (InputManager.GetButtonDown("DPadUp") ? 1 : 0);
                    if (_move != 0)
                    {
                        // Up and down wrap around; with 3 options, pressing up at 0 gives (0 - 1 +
                        // 3) % 3 = 2.
                        _sel = (_sel + _move + _option.Options.Count) % _option.Options.Count;
                        ShowOptions(_graph, _option, _sel);
                    }
                    yield return null;
                }
                // A clicked option wins; otherwise the highlighted option confirmed by the button
                // decides the next node.
                _next = _option.Options[m_ClickedOption >= 0 ? m_ClickedOption : _sel].NextNode;
                ShowOptions(_graph, null, -1);
            }
            else if (_node is EventNode _event)
            {
                EventCenter.GetInstance().EventTrigger(_event.EventName, _event.Values);
            }
            else if (_node is ReceiveNode _receive)
            {
                m_ReceivedNext = -1;
                EventCenter.GetInstance().EventTrigger(_receive.EventName, _receive.Values);
                _next = m_ReceivedNext;
            }
            //事件里开始了新的对话
            if (_session != m_Session)
            {
                yield break;
            }
            _idx = _next;
        }
        EndDialog();
    }

    private static IEnumerator WaitConfirm()
    {
        // Skips the frame of the press that led here, so one confirm does not pass two lines.
        yield return null;
        while (!IsConfirmDown())
        {
            yield return null;
        }
    }

    private static bool IsConfirmDown()
    {
        return InputManager.GetButtonDown("Submit") || InputManager.GetButtonDown("Interact");
    }

    //每个选项一个选项框，多余的隐藏；_option 为空时全部隐藏
    private static void ShowOptions(DialogueGraph _graph, OptionNode _option, int _sel)
    {
        if (m_Box == null)
        {
            return;
        }
        DialogueChoiceBox[] _boxes = m_Box.GetComponentsInChildren<DialogueChoiceBox>(true);
        for (int i = 0; i < _boxes.Length; i++)
        {
            bool _used = _option != null && i < _option.Options.Count;
            _boxes[i].gameObject.SetActive(_used);
            if (_used)
            {
                _boxes[i].AssignCommentIndex(i);
                _boxes[i].RelText.text = _graph.GetProfile().ReplaceText(_option.Options[i].Text, GetLangIdx());
                _boxes[i].ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, i == _sel);
            }
        }
    }

    private static void ShowText(string _text)
    {
        if (m_Box != null)
        {
            if (m_Box.Comment != null)
            {
                m_Box.Comment.text = _text;
            }
            if (m_Box.TalkerName != null)
            {
                m_Box.TalkerName.text = m_NPC.name;
            }
        }
        Debug.Log("[" + m_NPC.name + "] " + _text);
    }

    private static int GetLangIdx()
    {
        // Falls back to language index 0 when no TotalMMManager exists.
        return TotalMMManager.TotalMMMng != null ? (int)TotalMMManager.TotalMMMng.GameLanguage : 0;
    }

    private static void EndDialog()
    {
        // State is cleared before OnTalkEnd runs, so a dialog started from that callback is not
        // wiped by this reset.
        BasicNPC _npc = m_NPC;
        IsInDialog = false;
        m_Coro = null;
        m_Graph = null;
        m_NPC = null;
        if (m_Box != null)
        {
            if (m_Box.Comment != null)
            {
                m_Box.Comment.text = "";
            }
            m_Box.gameObject.SetActive(false);
        }
        if (_npc != null)
        {
            _npc.OnTalkEnd();
        }
    }
}
