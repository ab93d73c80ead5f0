// Stand-in for Unity's UnityEngine.Vector2: not Unity's code; only the members the game calls.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }
}
