/*
 * Finds the icon to show for a game function or a controller button. A function maps to a Rewired
 * action name, the action's current keyboard or mouse binding is looked up in InputManager's
 * ActionMap, and the key name is parsed into a KeyCode for IconManager. Controller icons load from
 * Resources under a path built from IconManager's root, its prefix and the enum name.
 */
using System;
using UnityEngine;

/// <summary>
/// 按键提示图标：功能 -> 当前绑定的键盘按键（交给IconManager取图标）；手柄按键 -> IconManager下的手柄图标
/// </summary>
public static class KeyIconManager
{
    /// <summary>
    /// 功能对应的 Rewired 动作名
    /// </summary>
    private static string GetActionName(FUNCTION_ICON func)
    {
        // Several functions share one action; for example, CLOSE_PANEL and CANCEL both use Cancel,
        // so they show the same key.
        switch (func)
        {
            case FUNCTION_ICON.MENU: return "Start";
            case FUNCTION_ICON.MAP: return "Map";
            case FUNCTION_ICON.SWITCH_WEAPON: return "SwitchWeapon";
            case FUNCTION_ICON.ARMOR_SKILL: return "BodySkill";
            case FUNCTION_ICON.ENGINE_SKILL: return "EngineSkill";
            case FUNCTION_ICON.ACTIVE_COOL: return "ActiveCool";
            case FUNCTION_ICON.INTERACTION: return "Interact";
            case FUNCTION_ICON.INSTALL_GEAR: return "InstallEquipment";
            case FUNCTION_ICON.UNLOAD_GEAR: return "Unload";
            case FUNCTION_ICON.DESTROY_GEAR: return "DestoryEquipment";
            case FUNCTION_ICON.SWITCH_WEAPON_INFOR: return "SwitchWeaponInfor";
            case FUNCTION_ICON.INSTALL_PAB: return "Submit";
            case FUNCTION_ICON.UNLOAD_PAB: return "Unload";
            case FUNCTION_ICON.TUTORIAL_MANUAL: return "ShowTutorBookInMLab";
            case FUNCTION_ICON.PROPERTY_PANEL: return "PropertyPanel";
            case FUNCTION_ICON.CLOSE_PANEL: return "Cancel";
            case FUNCTION_ICON.SUBMIT: return "Submit";
            case FUNCTION_ICON.CANCEL: return "Cancel";
            case FUNCTION_ICON.DETAIL_PANEL: return "DetailPanel";
            case FUNCTION_ICON.START: return "Start";
            case FUNCTION_ICON.SELECT: return "Select";
            case FUNCTION_ICON.ARMORY: return "Armory";
            default: return null;
        }
    }

    public static Sprite GetKeyIcon(FUNCTION_ICON func)
    {
        string action = GetActionName(func);
        string keyName;
        KeyCode code;
        // Returns null when the function has no action, the action has no stored binding, or the
        // key name does not match a KeyCode name (Enum.TryParse is case-sensitive here).
        if (action == null || !InputManager.Ins.ActionMap.TryGetValue(action, out keyName) || !Enum.TryParse(keyName, out code))
        {
            return null;
        }
        return IconManager.IconIns.GetSpriteByKeyCode(code);
    }

    public static Sprite GetKeyIcon(KEY_ICON key)
    {
        // Resources.Load yields null when no sprite exists at that path.
        return Resources.Load<Sprite>(IconManager.IconIns.JoyStickTipRoot + IconManager.IconIns.TipSpritePrefix + key);
    }
}
