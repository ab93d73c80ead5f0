using System.Collections.Generic;

namespace Lorbebex
{
    /// <summary>
    /// 可序列化字典：行为同 Dictionary
    /// </summary>
    [System.Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
