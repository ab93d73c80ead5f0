/*
 * Forwards animation events to the linked RoomLootBox: appear end, the open payout, recycling to
 * the loot manager, and the open and recycle sounds played at the box.
 */
using UnityEngine;

public class LootBoxAnimEvent : MonoBehaviour
{

    [Tooltip("")]
    public RoomLootBox RelativeBox;

    public void OnAppearEnd()
    {
        RelativeBox.OnAppearEnd();
    }

    public void OnExactlyOpened()
    {
        RelativeBox.OnBoxOpened();
    }

    public void RecycleBox()
    {
        RelativeBox.OnRecycled();
    }


    public void PlaySEOpen()
    {
        AudioManager.AudioMngIns.PlayLootBoxOpenSE(RelativeBox.transform.position);
    }

    public void PlaySEBoxRecycle()
    {
        AudioManager.AudioMngIns.PlayLootBoxRecycleSE(RelativeBox.transform.position);

    }
}
