/*
 * Template filter screen. Opening it from a machine shows the panel and switches the UI module; a
 * Cancel press closes it, resets the module and takes the player out of equipment action mode for
 * that machine.
 */
using UnityEngine;

/// <summary>
/// 模板过滤界面：由模板过滤机打开，按取消键关闭并让玩家离开换装状态
/// </summary>
public class FilterTemplateMng : MonoBehaviour
{
    protected GameObject m_CurMachine;

    public void OnEnterTemplateInterface(GameObject theMachine)
    {
        m_CurMachine = theMachine;
        gameObject.SetActive(true);
        UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.OTHER);
    }

    void Update()
    {
        if (m_CurMachine == null || !InputManager.GetButtonDown("Cancel"))
        {
            return;
        }
        GameObject machine = m_CurMachine;
        // The machine is cleared before the exit call so a later frame cannot close the screen
        // twice.
        m_CurMachine = null;
        gameObject.SetActive(false);
        UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.Null);
        MainLevelScene.PlayerSc.ExitEquipmentActionMode(machine);
    }
}
