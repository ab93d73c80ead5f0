#region Using
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Runtime.CompilerServices;
using DG.Tweening;
using Rewired;
using UnityEngine.SceneManagement;
#endregion

/// <summary>
/// Base for one settings page. Edits stay pending until ConfirmChange, are undone by GiveUpChange,
/// or are replaced by UseDefValue. UpdateSettingByFile does nothing by default, so a page overrides
/// it only to show saved values.
/// </summary>
public abstract class BasicSettingPage : MonoBehaviour
{
    [HideInInspector]
    public SettingMenu TotalSettingMenu;
    /// <summary>
    /// 判定（难）改动过配置，在上交时量替换
    /// </summary>
    protected bool m_HaveAnyChange=false;

    /// <summary>
    /// 此界面是否能直退，一般指无弹窗
    /// </summary>
    /// <returns></returns>
    public abstract bool AbleToQuitThisPage();
    /// <summary>
    /// 判断此界面能够退出，若改动过要求弹窗确认
    /// </summary>
    /// <param name="isExitCheck"></param>
    /// <returns></returns>
    public abstract bool CheckCanDireQuit(bool isExitCheck);

    /// <summary>
    /// 确定改动部分
    /// </summary>
    public abstract void ConfirmChange();

    /// <summary>
    /// 放弃改动，重置内容
    /// </summary>
    public abstract void GiveUpChange();
    /// <summary>
    /// 应用默认值
    /// </summary>
    public abstract void UseDefValue();
    /// <summary>
    /// 读取设置文件内容后对界面设置文本赋值
    /// </summary>
    /// <param name="data"></param>
    public virtual void UpdateSettingByFile(MMArchiveData.GameSettingData data)
    {

    }
}
