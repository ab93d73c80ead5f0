// Stand-in for Unity's animation (Animator, AnimatorStateInfo, AnimatorClipInfo, RuntimeAnimatorController, AnimationClip): not Unity's code; only the members the game calls. No clips: parameters and the state asked for are kept, and the state's time runs at one second a loop.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public class AnimationClip : Object
    {
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;

        public float normalizedTime { get; internal set; }

        public bool IsName(string name) => name == m_Name || (name != null && name.EndsWith("." + m_Name));

        /// <summary>
        /// No tags are kept, so IsTag compares the tag with the state's name; in Unity it tests the
        /// tag set on the state in the controller.
        /// </summary>
        public bool IsTag(string tag) => tag == m_Name;
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        readonly Dictionary<int, float> m_Params = new Dictionary<int, float>();
        string m_State = "";
        float m_Time;

        static Animator()
        {
            EngineLoop.UpdateHooks.Add(StepAll);
        }

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool isInitialized => runtimeAnimatorController != null && isActiveAndEnabled;

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name ?? "")
            {
                h = (h ^ c) * 16777619;
            }
            s_Names[(int)h] = name;
            return (int)h;
        }

        static void StepAll()
        {
            foreach (Object o in EngineLoop.LiveObjects(typeof(Animator)))
            {
                if (o is Animator a && a.isActiveAndEnabled)
                {
                    a.Update(Time.deltaTime);
                }
            }
        }

        public void Update(float deltaTime) => m_Time += deltaTime * speed;

        public void SetBool(string name, bool value) => m_Params[StringToHash(name)] = value ? 1f : 0f;
        public void SetFloat(string name, float value) => m_Params[StringToHash(name)] = value;
        public float GetFloat(string name) => m_Params.TryGetValue(StringToHash(name), out float v) ? v : 0f;
        public void SetTrigger(string name) => m_Params[StringToHash(name)] = 1f;
        public void ResetTrigger(string name) => m_Params[StringToHash(name)] = 0f;

        // The same state goes on from where it is unless a time is given, as in Unity.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // The layer argument is ignored, and so is the layer index in the two getters below:
            // one state and one time serve all layers, where Unity keeps them per layer.
            string name = stateName == null ? "" : stateName.Substring(stateName.LastIndexOf('.') + 1);
            if (!float.IsInfinity(normalizedTime))
            {
                m_Time = normalizedTime;
            }
            else if (name != m_State)
            {
                m_Time = 0f;
            }
            m_State = name;
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
            => Play(s_Names.TryGetValue(stateNameHash, out string n) ? n : stateNameHash.ToString(), layer, normalizedTime);

        public void Rebind()
        {
            m_Params.Clear();
            m_State = "";
            m_Time = 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_Name = m_State, normalizedTime = m_Time };

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new[] { new AnimatorClipInfo { clip = new AnimationClip { name = m_State } } };
    }
}
