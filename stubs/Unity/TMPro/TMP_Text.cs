// Stand-in for TMPro (TextMesh Pro): text components and font assets.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] private string _text = string.Empty;
        [SerializeField] private TMP_FontAsset _font;

        public virtual string text
        {
            get => _text;
            // Unlike TextMesh Pro, setting new text here marks nothing for redraw.
            set => _text = value ?? string.Empty;
        }

        public TMP_FontAsset font
        {
            get => _font;
            set => _font = value;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_FontAsset : ScriptableObject
    {
    }
}
