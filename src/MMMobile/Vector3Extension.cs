/*
 * Converts a Vector3 to a three-element float array and back, for saving.
 */
using UnityEngine;

namespace MMMobile
{
    /// <summary>
    /// 存档用：Vector3 与 float[] 互转
    /// </summary>
    public static class Vector3Extension
    {
        public static float[] ToArray(this Vector3 _vec)
        {
            return new float[] { _vec.x, _vec.y, _vec.z };
        }

        public static Vector3 ToVector(this float[] _arr)
        {
            // Tolerates short input: null gives zero and missing components read as 0, so {1,2}
            // becomes (1,2,0).
            if (_arr == null)
            {
                return Vector3.zero;
            }
            return new Vector3(_arr.Length > 0 ? _arr[0] : 0f, _arr.Length > 1 ? _arr[1] : 0f, _arr.Length > 2 ? _arr[2] : 0f);
        }
    }
}
