using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Modal notice that ends the application. It hides itself in Awake and is shown by UpdateContent.
/// It quits through OnClickQuitBtn when the quit button is clicked, the Interact input is pressed,
/// or an optional countdown runs out. The timed overload adds the delay to the message and counts
/// unscaled time, so the countdown keeps advancing when the time scale is 0.
/// </summary>
public class AutoQuitTip : MonoBehaviour
{
    [Tooltip("直接关闭按钮")]
    [SerializeField] protected Button m_BtnQuit;
    [Tooltip("Text title")]
    [SerializeField] protected TMP_Text m_LabTitle;
    [Tooltip("Text content")]
    [SerializeField] protected TMP_Text m_LabContent;

    [SerializeField] protected GameObject m_JSConfirmTip;


    void Awake()
    {
        m_BtnQuit.onClick.AddListener(OnClickQuitBtn);
        gameObject.SetActive(false);
    }


    void Update()
    {
        // Update only runs after UpdateContent activates the object, so Interact can quit only
        // while the tip is visible.
        if (InputManager.GetButtonDown("Interact"))
        {
            OnClickQuitBtn();
        }
    }


    //不让玩家取消
    public void UpdateContent(string _content, string _title = "")
    {
        gameObject.SetActive(true);
        //title
        if (_title != "")
        {
            m_LabTitle.text = _title;
            m_LabTitle.gameObject.SetActive(true);
        }
        else
        {
            m_LabTitle.gameObject.SetActive(false);
        }
        //content
        m_LabContent.text = _content;

        // The confirm hint is switched on for controller input and off for keyboard and mouse; any
        // other input type leaves it as it was.
        switch (InputManager.Ins.InputEquipmentType)
        {
            case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
                m_JSConfirmTip.SetActive(false);
                break;
            case InputManager.TypeOfInputEquipment.Controller:
                m_JSConfirmTip.SetActive(true);
                break;
        }
    }

    public void UpdateContent(float _quitDely, string _content, string _title = "")
    {
        gameObject.SetActive(true);
        // The message is the given content followed by a note giving the delay in seconds.
        UpdateContent(string.Format("{0}游戏将在{1}秒后自动关闭", _content, _quitDely), _title);
        StartCoroutine(DelyAutoQuit(_quitDely));
    }

    protected IEnumerator DelyAutoQuit(float _quitDely)
    {
        var curTime = 0f;
        while (curTime < _quitDely)
        {
            
            yield return null;
            curTime += Time.unscaledDeltaTime;
        }
        OnClickQuitBtn();
    }

    protected void OnClickQuitBtn()
    {
        // Detaches the button and stops the countdown before quitting.
        m_BtnQuit.onClick.RemoveAllListeners();
        StopAllCoroutines();
        Application.Quit();
    }
}
