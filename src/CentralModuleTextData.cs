/*
 * Maps a string key to an array of name/description pairs; the Odin SerializedScriptableObject
 * base is what lets the Dictionary field be saved with the asset.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(menuName = "CustomObject/CentralModuleTextData")]
public class CentralModuleTextData : SerializedScriptableObject
{
    public Dictionary<string, CentralModuleTextContainer[]> data;

    [System.Serializable]
    public class CentralModuleTextContainer
    {
        public string Name;
        public string Description;
    }
}
