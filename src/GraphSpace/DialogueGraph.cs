/*
 * Dialogue graph asset in which nodes are addressed by their list index, and a profile replaces
 * {Key} placeholders with text chosen by language index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GraphSpace
{
    /// <summary>
    /// 对话图：节点按序号相连，从 0 号节点开始
    /// </summary>
    [CreateAssetMenu(menuName = "CustomObject/DialogueGraph")]
    public class DialogueGraph : ScriptableObject
    {
        [System.Serializable]
        public class ReplaceVariablePair
        {
            public string Key;
            //按语言序号存放的替换文本
            public List<string> Value = new List<string>();
        }

        [System.Serializable]
        public class DialogueProfile
        {
            public List<ReplaceVariablePair> ReplaceVariable = new List<ReplaceVariablePair>();

            //把文本里的 {Key} 换成对应语言的值
            public string ReplaceText(string _text, int _langIdx)
            {
                if (string.IsNullOrEmpty(_text))
                {
                    return _text;
                }
                foreach (ReplaceVariablePair _pair in ReplaceVariable)
                {
                    // Pairs with an empty key or no texts are skipped.
                    if (string.IsNullOrEmpty(_pair.Key) || _pair.Value.Count == 0)
                    {
                        continue;
                    }
                    // The language index is clamped to the available texts; with two entries,
                    // index 3 uses the second and -1 the first. Replacements run in list order, so
                    // an earlier value may itself contain a placeholder that a later pair
                    // replaces.
                    _text = _text.Replace("{" + _pair.Key + "}", _pair.Value[Mathf.Clamp(_langIdx, 0, _pair.Value.Count - 1)]);
                }
                return _text;
            }
        }

        public List<DialogueBaseNode> Nodes = new List<DialogueBaseNode>();
        [SerializeField] protected DialogueProfile m_Profile = new DialogueProfile();

        public DialogueProfile GetProfile()
        {
            return m_Profile;
        }
    }
}
