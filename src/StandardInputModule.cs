/*
 * An input module that skips all pointer handling while a controller is the active input device.
 * In that mode it sends only update, move and submit events to the selected object; otherwise it
 * behaves as the standard module. Static helpers expose the single registered instance, so other
 * code can fetch mouse pointer data and clear hover or selection visuals on CustomButtons.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class StandardInputModule:StandaloneInputModule
{
    protected static StandardInputModule _instance;

    protected override void Awake()
    {
        // The most recently awakened module becomes the one every static helper uses; the helpers
        // need Awake to have run first.
        _instance = this;
    }
    public static PointerEventData GetPointerEventData(int pointerId = -1)
    {
        // create is true, so pointer data is returned for the id even when none existed. The
        // default -1 is the left mouse button's pointer id.
        _instance.GetPointerData(pointerId,out PointerEventData tarEventData,true);
        return tarEventData;
    }
    /// <summary>
    /// Sends an exit to the CustomButton under the pointer, if there is one, clearing its hover
    /// look.
    /// </summary>
    public static void ClearCurPEnterObj(int pointerId = -1)
    {
        PointerEventData tarEventData = GetPointerEventData(pointerId);
        if (tarEventData != null&&tarEventData.pointerEnter)
        {
            CustomButton tar = tarEventData.pointerEnter.GetComponent<CustomButton>();
            if(tar)
                tar.OnPointerExit(tarEventData);
        }
    }
    /// <summary>
    /// Calls the selected CustomButton's exit and deselect handlers directly, using the mouse
    /// pointer data.
    /// </summary>
    public static void ClearCurSelectObj()
    {
        if (TotalMMManager.WorkingEventSystem.currentSelectedGameObject)
        {
            CustomButton tar = TotalMMManager.WorkingEventSystem.currentSelectedGameObject.GetComponent<CustomButton>();
            if(tar)
            {
                tar.OnPointerExit(GetPointerEventData());
                tar.OnDeselect(GetPointerEventData());
            }    
        }
    }

    public override void Process()
    {
        if (InputManager.Ins&&InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            if (!eventSystem.isFocused)
                return;
            // Each later event is sent only if no earlier one was used, the same order as the base
            // module.
            bool usedEvent = SendUpdateEventToSelectedObject();

            if (eventSystem.sendNavigationEvents)
            {
                if (!usedEvent)
                    usedEvent |= SendMoveEventToSelectedObject();

                if (!usedEvent)
                    SendSubmitEventToSelectedObject();
            }
        }
        else
            base.Process();

    }
}
