/*
 * Keeps one chosen tag among a list of BasicTagButton tabs. Awake gives each button a reference
 * back to this manager and sets the index to -1, meaning nothing is chosen. Choosing a tag clears
 * the chosen state on every button, sets it on one, and records that button and its TagIndex.
 * CheckIfRepeatCurTag compares an incoming index with that record and sets IfRepeatedCurTag to the
 * result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TagButtonManager : MonoBehaviour
{
    [HideInInspector]
    public int CurChosenTagIndex = -1;
   
    [Tooltip("标签按钮List")]
    public List<BasicTagButton> TagButtonList;

    public BasicTagButton m_CurChosenTag;

    [HideInInspector]
    public bool IfRepeatedCurTag = false;

    protected virtual void Awake()
    {
        for (int i = 0; i < TagButtonList.Count; i++)
        {
            TagButtonList[i].MyTagManager = this;
        }
        CurChosenTagIndex = -1;
    }

    /// <summary>
    /// Needs a non-empty TagButtonList, since element 0 is always the tag chosen here.
    /// </summary>
    public virtual void AutoFirstTagChosen()
    {
        // clear chosen state
        for (int i = 0; i < TagButtonList.Count; i++)
        {
            TagButtonList[i].ChangeButtonState(CustomButton.TARGET_STATE.ON_CHOOSEN, false);
        }

        // first tag
        TagButtonList[0].ChangeButtonState(CustomButton.TARGET_STATE.ON_CHOOSEN, true);
        m_CurChosenTag = TagButtonList[0];
        CurChosenTagIndex = TagButtonList[0].TagIndex;

        // Runs after the manager's record is updated, so the button sees itself as the chosen tag.
        TagButtonList[0].OnBeAutoChosenAsFirstTag();
    }

    public void CheckIfRepeatCurTag(int tagIndex)
    {
        if (CurChosenTagIndex == tagIndex)
        {
            IfRepeatedCurTag = true;
        }
        else
        {
            IfRepeatedCurTag = false;
        }
    }

    public void ChangeTagVisualState(BasicTagButton theTag)
    {
        // clear chosen state
        for (int i = 0; i < TagButtonList.Count; i++)
        {
            TagButtonList[i].ChangeButtonState(CustomButton.TARGET_STATE.ON_CHOOSEN, false);
        }

        theTag.ChangeButtonState(CustomButton.TARGET_STATE.ON_CHOOSEN, true);

        RecordCurTag(theTag);
    }

    /// <summary>
    /// TagSort is a position in the list, while the stored index comes from that button's TagIndex.
    /// The button's confirm handler runs before the index is set.
    /// </summary>
    public void ChooseTagByIndex(int TagSort)
    {
        TagButtonList[TagSort].PointerFunc_ConfirmButtonClick();
        CurChosenTagIndex = TagButtonList[TagSort].TagIndex;
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIEnter);
    }

    public void StopTabCoro()
    {
        // Each entry is used directly through an as-cast, so every tag in the list must be a
        // ModuleTagButton here.
        for (int i = 0; i < TagButtonList.Count; i++)
        {
            (TagButtonList[i] as ModuleTagButton).CancleCoro();
        }
    }

    /// <summary>
    /// Shared by ChangeTagVisualState, so the chosen button and the chosen index are always updated
    /// together.
    /// </summary>
    protected void RecordCurTag(BasicTagButton tag)
    {
        m_CurChosenTag = tag;
        CurChosenTagIndex = tag.TagIndex;
    }
}
