/*
 * Shared read-only values: opaque and fully transparent white for colour fades, a tiny box
 * half-extent, and the identity rotation.
 */
using UnityEngine;

namespace Defination
{
    /// <summary>
    /// 常用常量
    /// </summary>
    public static class ConstValue
    {
        public static readonly Color Color_VisibleWhite = new Color(1f, 1f, 1f, 1f);
        public static readonly Color Color_InvisibleWhite = new Color(1f, 1f, 1f, 0f);
        //极小检测盒的半尺寸
        public static readonly Vector3 ZZPO = new Vector3(0.01f, 0.01f, 0.01f);
        public static readonly Quaternion ZeronQuaternion = Quaternion.identity;
    }
}
