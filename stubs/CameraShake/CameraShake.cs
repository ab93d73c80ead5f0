// Stand-in for Thinksquirrel's Camera Shake component (Thinksquirrel.CShake.CameraShake): not the vendor's code; only the members the game calls.
// Shake() moves the transform back and forth along shakeAmount: numberOfShakes swings of size distance, at speed swings a second, each smaller by decay.
using UnityEngine;

namespace Thinksquirrel.CShake
{
    public class CameraShake : MonoBehaviour
    {
        public Vector3 shakeAmount = Vector3.one;
        public float speed = 50f;
        public float distance = 0.1f;
        public int numberOfShakes = 2;
        public float decay = 0.2f;

        Vector3 m_Offset;
        float m_Phase, m_Size;
        int m_Left;

        public void Shake()
        {
            m_Left = numberOfShakes;
            m_Size = distance;
            m_Phase = 0f;
        }

        public void CancelShake()
        {
            m_Left = 0;
            Apply(Vector3.zero);
        }

        void LateUpdate()
        {
            if (m_Left <= 0)
            {
                return;
            }
            m_Phase += Time.deltaTime * speed;
            while (m_Phase >= 1f && m_Left > 0)
            {
                m_Phase -= 1f;
                m_Left--;
                m_Size *= Mathf.Clamp01(1f - decay);
            }
            Apply(m_Left > 0 ? shakeAmount * (Mathf.Sin(m_Phase * 2f * Mathf.PI) * m_Size) : Vector3.zero);
        }

        void Apply(Vector3 offset)
        {
            transform.localPosition += offset - m_Offset;
            m_Offset = offset;
        }
    }
}
