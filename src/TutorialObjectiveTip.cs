/*
 * Shows a tutorial objective and keeps its language current: SetText stores the text and its row
 * ID and shows the tip. While enabled, the tip listens for UITextManager's language change and
 * reloads its text from that row.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 教程目标提示框：显示当前目标文本，切换语言时按文本ID重新取对应语言
/// </summary>
public class TutorialObjectiveTip : MonoBehaviour
{
    [Tooltip("目标文本")]
    public Text Lab_Objective;

    protected int m_TextID;

    void OnEnable()
    {
        // Subscribing only while enabled means a hidden tip misses language changes until SetText
        // is called again.
        UITextManager.Instance.OnLangChangeEvent += OnLangChange;
    }

    void OnDisable()
    {
        UITextManager.Instance.OnLangChangeEvent -= OnLangChange;
    }

    public void SetText(string text, int textID)
    {
        m_TextID = textID;
        if (Lab_Objective)
        {
            Lab_Objective.text = text;
        }
        SetActive(true);
    }

    public void SetActive(bool toggle)
    {
        gameObject.SetActive(toggle);
    }

    protected void OnLangChange()
    {
        string[] row = UITextManager.Instance.GetUITextDataByID(m_TextID);
        if (row != null && Lab_Objective)
        {
            // Column 0 holds the ID, so languages start at column 1; English (1) reads column 2.
            Lab_Objective.text = row[(int)TotalMMManager.TotalMMMng.GameLanguage + 1];
        }
    }
}
