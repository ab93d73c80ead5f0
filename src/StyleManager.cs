using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 风格管理器  用于管理机甲改造界面的风格风格 目前位置与机甲显示位置同步
/// 风格：机甲大类的总体称呼 如DE机甲 风格即是DE
/// </summary>
public class StyleManager : MonoBehaviour
{
}
