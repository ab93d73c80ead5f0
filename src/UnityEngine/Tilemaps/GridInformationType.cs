/*
 * Lists six kinds of grid information value and is marked Serializable; Integer is 0 and is the
 * default.
 */
using System;

namespace UnityEngine.Tilemaps
{
    [Serializable]
    internal enum GridInformationType
    {
        Integer,
        String,
        Float,
        Double,
        UnityObject,
        Color
    }
}
