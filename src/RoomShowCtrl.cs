/*
 * Steps through RoomList with the F key, deactivating the shown room and activating the next one,
 * and starts a linear orthographic-size tween toward sizeFinal. Start must run first so that
 * m_curRoom is room 0, and an empty RoomList throws there.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class RoomShowCtrl : MonoBehaviour
{
    [Tooltip("摄像机")]
    public Camera Cam;
    bool startCamMove;
    [Tooltip("")]
    public float sizeFinal = 17.5f;
    public float CamMoveTime = 5f;
    [Tooltip("RoomList")]
    public List<GameObject> RoomList;
    GameObject m_curRoom;
    int m_curIndex;

    // Start is called before the first frame update
    void Start()
    {
        m_curRoom = RoomList[0];
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F))
            SwitchRoom(m_curIndex+1);
        // startCamMove is set but never cleared here, so from the first switch on, every frame
        // calls DOOrthoSize again toward the same target.
        if (startCamMove)
            Cam.DOOrthoSize(sizeFinal, CamMoveTime).SetEase(Ease.Linear);
    }

    private void SwitchRoom(int roomIndex)
    {
        // With three rooms, F moves index 0 to 1, then 1 to 2; the next press asks for 3, which is
        // past the last index, so nothing changes.
        if (roomIndex > RoomList.Count - 1)
            return;

        if (m_curRoom)
            m_curRoom.SetActive(false);

        m_curIndex = roomIndex;
        m_curRoom = RoomList[m_curIndex];

        RoomList[roomIndex].SetActive(true);
        startCamMove = true;
    }
}
