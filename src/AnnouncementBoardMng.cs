using Pixeye.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static InputManager;

/// <summary>
/// Shows short pooled announcement boxes that stack upward and expire, and opens or closes a board
/// panel that can also show community link buttons. ShowASimpleAnnBox spawns a box and passes it
/// its timings. When the cap is reached it evicts the oldest box, then tells each older box how
/// many slots to float up. Boxes leave CurAnnBoxList through OnAnAnnBoxDespawned when they are
/// despawned. Opening and closing the board also set UIManager's current top-level UI module.
/// </summary>
public class AnnouncementBoardMng : MonoBehaviour
{
    [Tooltip("主体面板")]
    public GameObject MainPart;

    /// <summary>
    /// Default opens only the main panel; CommunityLink also activates the four link buttons.
    /// </summary>
    public enum FormOfAnnBoard { Default, CommunityLink}
    public FormOfAnnBoard AnnBoardForm;


    [Foldout("简单公告话语相关", true)]
    [Tooltip("简单公告话语 父节点")]
    public Transform SimpleAnnBoxParent;
    [Tooltip("简单公告语UIprefab")]
    public GameObject SimpleAnnBoxPre;
    public enum TypeOfSimpleAnnBox { Normal, Warning, Benefit}
    [Tooltip("")]
    public Color NormalAnnBoxColor;
    [Tooltip("")]
    public Color WarningAnnBoxColor;
    [Tooltip("")]
    public Color BenefitAnnBoxColor;
    [Tooltip("每条公告存在时长")]
    public float AnnBoxLifeTime = 3f;
    /// <summary>
    /// Gap added to a box's own height to get the distance it rises for each slot.
    /// </summary>
    [Tooltip("")]
    public float AnnBoxFloatDeltaDis = 10f;
    /// <summary>
    /// Duration of each upward float tween.
    /// </summary>
    [Tooltip("")]
    public float AnnBoxFloatTime = 0.6f;
    /// <summary>
    /// Start raises values below 1 to 1, and FloatToUpperPos also tests slot indices against this
    /// cap.
    /// </summary>
    [Tooltip("")]
    public int MaxAnnBoxNumSameTime = 3;
    [Foldout("简单公告话语相关", false)]
    public List<SimpleAnnounceWordUIBox> CurAnnBoxList = new List<SimpleAnnounceWordUIBox>();
    protected SimpleAnnounceWordUIBox SpawnedAnnBox;


    public BasicSingleButton Btn_Twitter;
    public BasicSingleButton Btn_Weibo;
    public BasicSingleButton Btn_QQ;
    public BasicSingleButton Btn_Discord;


    private void Start()
    {
        if (MaxAnnBoxNumSameTime < 1)
        {
            MaxAnnBoxNumSameTime = 1;
        }
    }

    private void Update()
    {

    }

    public void OpenAnnBoard(FormOfAnnBoard form)
    {
        // Marks the announcement board as the active UI module before showing it; CloseAnnBoard
        // sets it back to Null.
        UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.AnnouncementBoard);
        MainPart.SetActive(true);
        switch (form)
        {
            case FormOfAnnBoard.CommunityLink:
                ShowCommunityStuff();
                break;
        }
        InitAnnBoardUI();

    }
    public void InitAnnBoardUI()
    {
    }

    public void CloseAnnBoard()
    {
        UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.Null);
        MainPart.SetActive(false);
    }




    /// <summary>
    /// A life time of -1 means use AnnBoxLifeTime. The delay runs as a coroutine on this component,
    /// so deactivating its GameObject before the delay ends cancels the pending box.
    /// </summary>
    public void DelayShowASimpleAnnBox(float delayTime, string content, TypeOfSimpleAnnBox type, float annBoxLifeTime = -1)
    {
        StartCoroutine(m_DelayShowASimpleAnnBox(delayTime, content, type, annBoxLifeTime));
    }
    protected IEnumerator m_DelayShowASimpleAnnBox(float delayTime, string content, TypeOfSimpleAnnBox type, float annBoxLifeTime)
    {
        yield return new WaitForSeconds(delayTime);
        ShowASimpleAnnBox(content, type, annBoxLifeTime);
    }
    public void ShowASimpleAnnBox(string content, TypeOfSimpleAnnBox type, float annBoxLifeTime)
    {
        // Boxes come from UIManager's pool and are placed at the origin of SimpleAnnBoxParent,
        // which is the lowest slot.
        SpawnedAnnBox = UIManager.UIMInstance.UIPool.Spawn(SimpleAnnBoxPre, SimpleAnnBoxParent).GetComponent<SimpleAnnounceWordUIBox>();
        SpawnedAnnBox.transform.localPosition = Vector3.zero;
        // -1 selects the inspector default AnnBoxLifeTime, and InitAnnBox raises anything below 1
        // second to 1.
        SpawnedAnnBox.InitAnnBox(content, type, annBoxLifeTime == -1 ? AnnBoxLifeTime : annBoxLifeTime, AnnBoxFloatDeltaDis, AnnBoxFloatTime);


        // The count is taken before the new box is added. With a cap of 3 and three live boxes,
        // the oldest is despawned to make room. Its list entry is removed by OnAnAnnBoxDespawned,
        // which the box's OnDespawned calls.
        if (CurAnnBoxList.Count > 0 && CurAnnBoxList.Count >= MaxAnnBoxNumSameTime)
        {
            CurAnnBoxList[0].DespawnAnnBox();
        }

        CurAnnBoxList.Add(SpawnedAnnBox);

        var a = -1;
        for (var i = 0; i < CurAnnBoxList.Count; i++)
        {
            // a is the number of newer boxes below this one. With three boxes, indices 0, 1 and 2
            // give a = 2, 1 and 0. The oldest rises two slots, the middle one rises one slot, and
            // the new box stays at the origin.
            a = CurAnnBoxList.Count - 1 - CurAnnBoxList.IndexOf(CurAnnBoxList[i]);
            if (a > 0)
            {
                CurAnnBoxList[i].FloatToUpperPos(a);
            }
        }
    }

    public void OnAnAnnBoxDespawned(SimpleAnnounceWordUIBox box)
    {
        // Called from a box's OnDespawned; boxes that are not in the list are ignored.
        if (CurAnnBoxList.Contains(box))
        {
            CurAnnBoxList.Remove(box);
        }
    }




    protected void ShowCommunityStuff()
    {
        Btn_Twitter.gameObject.SetActive(true);
        Btn_Weibo.gameObject.SetActive(true);
        Btn_QQ.gameObject.SetActive(true);
        Btn_Discord.gameObject.SetActive(true);
    }

    /// <summary>
    /// Each of these URL methods passes a fixed address to Application.OpenURL, which hands it to
    /// the system's default handler.
    /// </summary>
    public void OpenCommunityURL01()
    {
        Application.OpenURL("www.baidu.com");
    }
    public void OpenCommunityURL02()
    {
        Application.OpenURL("www.baidu.com");
    }
    public void OpenWeibo()
    {
        Application.OpenURL("https://community.example/weibo");
    }
    public void OpenDiscord()
    {
        Application.OpenURL("https://community.example/discord");
    }
    public void OpenQQ()
    {
        Application.OpenURL("https://community.example/qq?k=QQ_GROUP_KEY_PLACEHOLDER&jump_from=webapi");
    }
    public void OpenTwitter()
    {
        Application.OpenURL("https://community.example/twitter");
    }

}
