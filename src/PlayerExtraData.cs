/*
 * Persistent store of named bool and float values, each in a DataNode that holds a current value
 * and a default. Awake captures the serialized values as defaults and keeps the object across
 * scene loads. Static accessors reach the data through the Ins instance and create missing keys on
 * demand, with false or 0 as the default. Only bool and float are handled: other types give null
 * or no change.
 */
using System;
using System.Collections.Generic;
using Lorbebex;
using UnityEngine;

[Serializable]
public class DataNode<T>
{
    [SerializeField]
    protected T m_NodeValue;

    /// <summary>
    /// Not serialized, so the default exists only at runtime, once SetDefValue or the constructor
    /// sets it.
    /// </summary>
    protected T m_DefValue;

    public T NodeValue
    {
        get
        {
            return m_NodeValue;
        }
        set
        {
            m_NodeValue = value;
        }
    }

    public void SetDefValue()
    {
        m_DefValue = NodeValue;
    }

    /// <summary>
    /// Resets the current value to the stored default, undoing any ChangeValue calls since
    /// SetDefValue.
    /// </summary>
    public void ResumeCurValueAsDef()
    {
        m_NodeValue = m_DefValue;
    }

    public DataNode(T curValue, T defValue)
    {
        m_DefValue = defValue;
        NodeValue = curValue;
    }
}

public class PlayerExtraData : MonoBehaviour
{
    [SerializeField]
    private SerializableDictionary<string, DataNode<bool>> m_StringToBool = new SerializableDictionary<string, DataNode<bool>>();

    [SerializeField]
    private SerializableDictionary<string, DataNode<float>> m_StringToFloat = new SerializableDictionary<string, DataNode<float>>();

    public static PlayerExtraData Ins;

    /// <summary>
    /// Ins is taken only if empty, but DontDestroyOnLoad runs for every instance; defaults are
    /// captured from the inspector values here.
    /// </summary>
    private void Awake()
    {
        if (Ins == null)
        {
            Ins = this;
        }
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
        foreach (KeyValuePair<string, DataNode<bool>> item in m_StringToBool)
        {
            item.Value.SetDefValue();
        }
        foreach (KeyValuePair<string, DataNode<float>> item2 in m_StringToFloat)
        {
            item2.Value.SetDefValue();
        }
    }

    /// <summary>
    /// Static calls go through Ins, so an instance must have run Awake first.
    /// </summary>
    public static DataNode<T> GetValueNode<T>(string _dataName) where T : struct
    {
        Type typeFromHandle = typeof(T);
        if (typeFromHandle == typeof(bool))
        {
            // The object cast lets the concrete node be returned as the generic DataNode<T>.
            return (DataNode<T>)(object)GetBoolNode(_dataName);
        }
        if (typeFromHandle == typeof(float))
        {
            return (DataNode<T>)(object)GetFloatNode(_dataName);
        }
        return null;
    }

    public static void ChangeValue<T>(string _dataName, T _value) where T : struct
    {
        // Dispatches on the full type name, so only float and bool reach a store and any other
        // struct is ignored.
        string text = typeof(T).ToString();
        if (text != null)
        {
            if (text == "System.Single")
            {
                ChangeTargetFloat(_dataName, (float)(object)_value);
                return;
            }
            if (text == "System.Boolean")
            {
                ChangeTargetBool(_dataName, (bool)(object)_value);
                return;
            }
        }
    }

    protected static DataNode<bool> GetBoolNode(string _name)
    {
        if (Ins.m_StringToBool.ContainsKey(_name))
        {
            return Ins.m_StringToBool[_name];
        }
        // A missing key is added with false as current and default, so later reads see the same
        // node.
        DataNode<bool> dataNode = new DataNode<bool>(false, false);
        Ins.m_StringToBool.Add(_name, dataNode);
        return dataNode;
    }

    protected static void ChangeTargetBool(string _name, bool _value)
    {
        if (Ins.m_StringToBool.ContainsKey(_name))
        {
            Ins.m_StringToBool[_name].NodeValue = _value;
        }
        else
        {
            // A new key keeps false as its default, so ResumeCurValueAsDef would return it to
            // false.
            Ins.m_StringToBool.Add(_name, new DataNode<bool>(_value, false));
        }
    }

    protected static DataNode<float> GetFloatNode(string _name)
    {
        if (Ins.m_StringToFloat.ContainsKey(_name))
        {
            return Ins.m_StringToFloat[_name];
        }
        DataNode<float> dataNode = new DataNode<float>(0f, 0f);
        Ins.m_StringToFloat.Add(_name, dataNode);
        return dataNode;
    }

    protected static void ChangeTargetFloat(string _name, float _value)
    {
        if (Ins.m_StringToFloat.ContainsKey(_name))
        {
            Ins.m_StringToFloat[_name].NodeValue = _value;
        }
        else
        {
            // A new key keeps 0 as its default, so ResumeCurValueAsDef would return it to 0.
            Ins.m_StringToFloat.Add(_name, new DataNode<float>(_value, 0f));
        }
    }
}
