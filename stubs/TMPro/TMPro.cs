// Stand-in for TextMesh Pro (TMPro): not TextMesh Pro's code; only the members the game calls.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
