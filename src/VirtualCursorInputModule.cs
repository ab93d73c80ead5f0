/*
 * Sends UI pointer events from the virtual cursor's position instead of the mouse. Each Process
 * raycasts at the screen position given by VirtualCursorManager and runs move handling. It then
 * maps Fire1 and Fire2 to click, down and up events with left and right pointer ids. One
 * PointerEventData instance is reused and changed every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class VirtualCursorInputModule :PointerInputModule
{
    public enum ActionInLastProcess
    {
        Null,
        ConfirmClick,
        CancelClick,
        ConfirmDown,
        ConfirmUp,
        CancelDown,
        CancelUp
    }
    
    private Vector2 curUIScreenPos;
    private PointerEventData pointerEData;
    /// <summary>
    /// Holds the previous frame's action, so a held button sends pointerDown only once and a
    /// changed action first sends the pending pointerUp.
    /// </summary>
    protected ActionInLastProcess LastProcessAct;

    protected override void Start()
    {
        base.Start();
        // GetPointerData replaces this new object, through its out parameter, with the module's
        // stored data for pointer id 0, creating it if needed.
        pointerEData = new PointerEventData(eventSystem);
        GetPointerData(0, out pointerEData, true);
    }


    public override void Process()
    {
        // Without a spawned cursor no UI events are sent at all.
        if (VirtualCursorManager.VCursorMngIns.VirtualCursorObj == null)
        {
            return;
        }

        var currentCursorScreenPos = VirtualCursorManager.VCursorMngIns.GetCurrentCursorScreenPos();
        curUIScreenPos.x = currentCursorScreenPos.x;
        curUIScreenPos.y = currentCursorScreenPos.y;
        pointerEData.position = curUIScreenPos;
        // Fills the module's raycast cache; FindFirstRaycast picks the first hit, which
        // ProcessMove uses for enter and exit events.
        eventSystem.RaycastAll(pointerEData, m_RaycastResultCache);
        var curRaycastResult = FindFirstRaycast(m_RaycastResultCache);
        pointerEData.pointerCurrentRaycast = curRaycastResult;

        //需要把鼠标移动换成虚拟光标位置计算
        ProcessMove(pointerEData);

        pointerEData.clickCount = 0;

        //确认键
        if (Input.GetButtonDown("Fire1"))
        {
            // Press-frame checks come before held checks because GetButton is also true on the
            // press frame. Trace for Fire1: the press sends a click, the next held frame sends
            // pointerDown once, release sends pointerUp, and the idle frame after that clears the
            // press.
            CheckLastActionAndExeButtonUp(ActionInLastProcess.ConfirmClick, curRaycastResult);
            LastProcessAct = ActionInLastProcess.ConfirmClick;
            ActionHandle(curRaycastResult, ExecuteEvents.pointerClickHandler, kMouseLeftId);
            return;
        }

        //取消键
        if (Input.GetButtonDown("Fire2"))
        {
            CheckLastActionAndExeButtonUp(ActionInLastProcess.CancelClick, curRaycastResult);
            LastProcessAct = ActionInLastProcess.CancelClick;
            ActionHandle(curRaycastResult, ExecuteEvents.pointerClickHandler, kMouseRightId);
            return;
        }

        if (Input.GetButton("Fire1"))
        {
            CheckLastActionAndExeButtonUp(ActionInLastProcess.ConfirmDown, curRaycastResult);
            if (LastProcessAct != ActionInLastProcess.ConfirmDown)
            {
                LastProcessAct = ActionInLastProcess.ConfirmDown;
                ActionHandle(curRaycastResult, ExecuteEvents.pointerDownHandler, kMouseLeftId);
            }
            return;
        }

        if (Input.GetButtonUp("Fire1"))
        {
            LastProcessAct = ActionInLastProcess.ConfirmUp;
            ActionHandle(curRaycastResult, ExecuteEvents.pointerUpHandler, kMouseLeftId);
            return;
        }

        if (Input.GetButton("Fire2"))
        {
            CheckLastActionAndExeButtonUp(ActionInLastProcess.CancelDown, curRaycastResult);
            if (LastProcessAct != ActionInLastProcess.CancelDown)
            {
                LastProcessAct = ActionInLastProcess.CancelDown;
                ActionHandle(curRaycastResult, ExecuteEvents.pointerDownHandler, kMouseRightId);
            }
            return;
        }

        if (Input.GetButtonUp("Fire2"))
        {
            LastProcessAct = ActionInLastProcess.CancelUp;
            ActionHandle(curRaycastResult, ExecuteEvents.pointerUpHandler, kMouseRightId);
            return;
        }
        
        //目前并未定义，无click和up的情况下，按钮处于等待触发的状态
        LastProcessAct = ActionInLastProcess.Null;
        // Clearing the press fields keeps an idle frame from carrying a stale press target.
        pointerEData.clickCount = 0;
        pointerEData.eligibleForClick = false;
        pointerEData.pointerPress = null;
        pointerEData.rawPointerPress = null;
    }

    private void ActionHandle<T>(RaycastResult rayResult, ExecuteEvents.EventFunction<T> callbackFunction,int pointerID) where T : IEventSystemHandler
    {
        //模拟点击触发
        pointerEData.pressPosition = curUIScreenPos;
        pointerEData.clickTime = Time.unscaledTime;
        pointerEData.pointerPressRaycast = rayResult;
        pointerEData.pointerId = pointerID;
        pointerEData.clickCount = 1;
        pointerEData.eligibleForClick = true;
        // ExecuteHierarchy walks up from the hit object to the first handler of T; that object
        // becomes pointerPress, or null if nothing handles it.
        if (m_RaycastResultCache.Count > 0)
        {
            //检测是否是选中了对象，若是则传递点击
            var fistRayResult = rayResult.gameObject;
            pointerEData.selectedObject = fistRayResult;
            pointerEData.pointerPress =
                ExecuteEvents.ExecuteHierarchy(fistRayResult, pointerEData, callbackFunction);
            pointerEData.rawPointerPress = fistRayResult;
        }
        else
        {
            pointerEData.selectedObject = null;
            pointerEData.pointerPress = null;
            pointerEData.rawPointerPress = null;
        }
    }

    /// <summary>
    /// Sends the left or right pointerUp for a button recorded as held when this frame's action
    /// differs, such as a Fire2 press during a Fire1 hold; other recorded actions send nothing.
    /// </summary>
    protected void CheckLastActionAndExeButtonUp(ActionInLastProcess ActThisTime, RaycastResult rayResult)
    {
        switch (LastProcessAct)
        {
            case ActionInLastProcess.ConfirmDown:
                if (ActThisTime != ActionInLastProcess.ConfirmDown)
                {
                    ActionHandle(rayResult, ExecuteEvents.pointerUpHandler, kMouseLeftId);
                }

                break;
            case ActionInLastProcess.CancelDown:
                if (ActThisTime != ActionInLastProcess.CancelDown)
                {
                    ActionHandle(rayResult, ExecuteEvents.pointerUpHandler, kMouseRightId);
                }

                break;
        }
    }
}
