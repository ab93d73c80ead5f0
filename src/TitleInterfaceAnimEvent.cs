/*
 * Forwards title-screen animation events for the logo sound, the title display and the two gizmo
 * show waits to TitleInterfaceMng.
 */
using UnityEngine;

public class TitleInterfaceAnimEvent : MonoBehaviour
{
    public TitleInterfaceMng MyMng;

    public void PlayLogoSFX()
    {
        MyMng.PlayLogoSFX();
    }
    public void ShowTitle()
    {
        MyMng.ShowTitle();
    }
    public void WaitForGiz01NextShow()
    {
        MyMng.WaitForGiz01NextShow();
    }
    public void WaitForGiz02NextShow()
    {
        MyMng.WaitForGiz02NextShow();
    }

}
