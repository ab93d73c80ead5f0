/*
 * An NPC that keeps all BasicNPC behaviour and adds a public call that opens the announcement
 * board in its community link form.
 */
using UnityEngine;

public class EATestRobot : BasicNPC
{
    public void ShowCommunityLinkBoard()
    {
        UIManager.UIMInstance.AnnBoardMng.OpenAnnBoard(AnnouncementBoardMng.FormOfAnnBoard.CommunityLink);
    }
}
