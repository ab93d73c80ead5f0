/*
 * Forwards idle and closed state events to the linked portal, which the MyPortal property also
 * exposes. If the portal is missing, the event logs an error naming this object and its parent,
 * then returns.
 */
using UnityEngine;
using System;
using UnityObject = UnityEngine.Object;

public class URPortalAnimEvent : MonoBehaviour
{
    [SerializeField][Tooltip("关联房间")] protected UnderRoomPortal m_MyPortal;
    public UnderRoomPortal MyPortal { get { return m_MyPortal; }set { m_MyPortal = value; } }

    public void EnterIdleState()
    {
        if (!m_MyPortal)
        {
            Debug.LogError("rel portal not exist : "+gameObject.name+" | "+transform.parent.gameObject.name);
            return;
        }
        m_MyPortal.EnterIdleState();
    }

    public void EnterCloseState()
    {
        if (!m_MyPortal)
        {
            Debug.LogError("rel portal not exist : " + gameObject.name + " | " + transform.parent.gameObject.name);
            return;
        }
        m_MyPortal.EnterClosedState();
    }

}
