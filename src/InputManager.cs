/*
 * Wraps Rewired player 0 for buttons and axes and tracks whether keyboard and mouse or a
 * controller was used last. The Ins property creates a persistent instance on first use, and Awake
 * destroys any second copy. Update checks the last active controller type each frame, and the
 * InputEquipmentType setter raises OnSubTypeChange only when the type really changes. ActionMap
 * holds action-to-key names, rebuilt from the keyboard and mouse maps, for key icons.
 */
using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;

/// <summary>
/// 游戏输入入口：转发 Rewired 玩家0 的按键/轴，记录当前输入设备（键鼠/手柄）
/// </summary>
public class InputManager : MonoBehaviour
{
    public enum TypeOfInputEquipment
    {
        None,
        Controller,
        KeyboardAndMouse
    }

    // 为 false 时不随最后使用的设备自动切换（如界面中按住操作时）
    public static bool AbleToChangeInputGearType = true;

    protected static InputManager m_Ins;
    /// <summary>
    /// The type starts as keyboard and mouse until a joystick is used.
    /// </summary>
    protected TypeOfInputEquipment m_InputEquipmentType = TypeOfInputEquipment.KeyboardAndMouse;
    protected ControllerType m_LastActiveType;

    // 动作名 -> 当前绑定的键名（键位设置页读写）
    public Dictionary<string, string> ActionMap = new Dictionary<string, string>();

    public event Action OnSubTypeChange;

    public static InputManager Ins
    {
        get
        {
            if (m_Ins == null)
            {
                GameObject go = new GameObject("InputManager");
                DontDestroyOnLoad(go);
                m_Ins = go.AddComponent<InputManager>();
            }
            return m_Ins;
        }
    }

    public Rewired.Player PlayerInput
    {
        get { return ReInput.players.GetPlayer(0); }
    }

    public TypeOfInputEquipment InputEquipmentType
    {
        get { return m_InputEquipmentType; }
        set
        {
            if (m_InputEquipmentType == value)
            {
                return;
            }
            m_InputEquipmentType = value;
            OnSubTypeChange?.Invoke();
        }
    }

    void Awake()
    {
        // Keeps the first instance, whether Ins created it or it was placed in a scene.
        if (m_Ins != null && m_Ins != this)
        {
            Destroy(gameObject);
            return;
        }
        m_Ins = this;
        m_LastActiveType = ReInput.controllers.GetLastActiveControllerType();
        UpdateActionDic();
    }

    void Update()
    {
        // 最后使用的设备变化时切换输入设备类型
        ControllerType lastType = ReInput.controllers.GetLastActiveControllerType();
        // While switching is blocked, m_LastActiveType is not updated, so a device change made
        // during the block is applied on the first frame switching is allowed again.
        if (lastType == m_LastActiveType || !AbleToChangeInputGearType)
        {
            return;
        }
        m_LastActiveType = lastType;
        // Only Joystick counts as a controller; keyboard, mouse and any other type map to keyboard
        // and mouse.
        InputEquipmentType = lastType == ControllerType.Joystick ? TypeOfInputEquipment.Controller : TypeOfInputEquipment.KeyboardAndMouse;
    }

    /// <summary>
    /// 由玩家的键盘/鼠标映射重建动作-键名表
    /// </summary>
    public void UpdateActionDic()
    {
        ActionMap.Clear();
        foreach (ControllerMap map in PlayerInput.controllers.maps.AllMaps)
        {
            if (map.controllerType != ControllerType.Keyboard && map.controllerType != ControllerType.Mouse)
            {
                continue;
            }
            foreach (ActionElementMap element in map.AllMaps)
            {
                string actionName = element.actionDescriptiveName;
                // The first binding found for an action wins, and later bindings of the same
                // action are ignored.
                if (actionName != null && !ActionMap.ContainsKey(actionName))
                {
                    ActionMap.Add(actionName, element.elementIdentifierName);
                }
            }
        }
    }

    public static void TriggerOnSubTypeChange()
    {
        Ins.OnSubTypeChange?.Invoke();
    }

    public static void ResetInputAxes()
    {
        Input.ResetInputAxes();
    }

    public static bool GetButtonDown(string actionName)
    {
        // Reads Rewired directly, so polling does not create the InputManager object.
        return ReInput.players.GetPlayer(0).GetButtonDown(actionName);
    }

    public static bool GetButton(string actionName)
    {
        return ReInput.players.GetPlayer(0).GetButton(actionName);
    }

    public static bool GetButtonUp(string actionName)
    {
        return ReInput.players.GetPlayer(0).GetButtonUp(actionName);
    }

    public static float GetAxis(string actionName)
    {
        return ReInput.players.GetPlayer(0).GetAxis(actionName);
    }
}
