// Stand-in for Unity's UnityEngine.Matrix4x4: not Unity's code; only the members the game calls (an affine transform of points).
namespace UnityEngine
{
    public struct Matrix4x4
    {
        public Vector3 Column0, Column1, Column2, Translation;

        public Vector3 MultiplyPoint(Vector3 p) => Column0 * p.x + Column1 * p.y + Column2 * p.z + Translation;
    }
}
