/*
 * Asset, created from the editor menu, that maps integer keys to arrays of talent text entries,
 * each with a name, description and five level values.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "CustomObject/TalentTextDatabase")]
public class TalentTextData : SerializedScriptableObject
{
    /// <summary>
    /// Odin's serialized ScriptableObject is what lets this Dictionary be saved; plain Unity
    /// serialization skips dictionaries.
    /// </summary>
    public Dictionary<int, TalentTextContainer[]> data;

    [System.Serializable]
    public class TalentTextContainer
    {
        public string Name;
        public string Description;
        public string Lv1Value;
        public string Lv2Value;
        public string Lv3Value;
        public string Lv4Value;
        public string Lv5Value;
    }
}
