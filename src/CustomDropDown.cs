using UnityEngine.UI;

/// <summary>
/// 设置界面使用的下拉框
/// </summary>
public class CustomDropDown : Dropdown
{
}
