// Stand-in for Odin Inspector (Sirenix.OdinInspector): not the plug-in's code; only the attribute and base class the game uses.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ReadOnlyAttribute : Attribute
    {
    }

    public abstract class SerializedScriptableObject : UnityEngine.ScriptableObject
    {
    }
}
