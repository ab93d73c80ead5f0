/*
 * Odin-serialized asset mapping an integer key to an array of gear text records, each with a name,
 * a description and four ability-related strings.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "CustomObject/GearTextDatabase")]
public class GearTextData : SerializedScriptableObject
{
    public Dictionary<int, GearTextContainer[]> data;

    [System.Serializable]
    public class GearTextContainer
    {
        public string Name;
        public string Description;
        public string AbilityInfor;
        public string AbUpgrade1Infor;
        public string AbUpgrade2Infor;
        public string PerPointAbUp;

        /// <summary>
        /// Joins all six fields in declaration order with ", "; a null field adds an empty piece,
        /// because string concatenation treats null as empty.
        /// </summary>
        public override string ToString()
        {
            return Name + ", " + Description + ", " + AbilityInfor + ", " +
                   AbUpgrade1Infor + ", " + AbUpgrade2Infor + ", " + PerPointAbUp;
        }
    }
}
