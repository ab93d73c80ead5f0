/*
 * Holds references to the speaker's portrait, name and line text; Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
public class DialogueContainer : MonoBehaviour {
    [Tooltip("对话者头像")]public Image TalkerHeadIcon;
    [Tooltip("对话者名字")]public Text TalkerName;
    [Tooltip("对话内容")]public Text Comment;
    private void Start()
    {
    }
    void Update () {
        
    }
}
