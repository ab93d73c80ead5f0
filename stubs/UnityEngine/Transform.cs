// Stand-in for Unity's UnityEngine.Transform and RectTransform: not Unity's code; only the members the game calls.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> m_Children = new List<Transform>();

        public IEnumerator GetEnumerator() => m_Children.GetEnumerator();
    }

    public class RectTransform : Transform
    {
    }
}
