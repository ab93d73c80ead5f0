/*
 * Pairs a Sprite with an integer Weight; the struct is marked Serializable, so Unity can store it
 * in serialized fields.
 */
using UnityEngine;

namespace UnityEngine.Tilemaps
{
    [System.Serializable]
    public struct WeightedSprite
    {
        public Sprite Sprite;
        public int Weight;
    }
}
