/*
 * A dialogue option button that passes its stored index to DialogManager.ChooseOption on click or
 * submit; AssignCommentIndex sets that index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class DialogueChoiceBox : CustomButton {
    public int AssignedIndex;
    protected override void Awake()
    {
        base.Awake();
        OnPointerClickEvent_Confirm+=OnClick;
        OnSubmitDownEvent+=OnClick;
    }
    private void OnClick()
    {
        DialogManager.ChooseOption(AssignedIndex);
    }
    public void AssignCommentIndex(int index)
    {
        this.AssignedIndex=index;
    }
}
