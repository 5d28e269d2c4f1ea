// Stand-in for TMPro.TMP_InputField (TextMesh Pro): text field whose typed characters pass through onValidateInput.
using UnityEngine;

namespace TMPro
{
    public class TMP_InputField : MonoBehaviour
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [SerializeField] private string _text = string.Empty;

        public OnValidateInput onValidateInput { get; set; }

        public string text
        {
            get => _text;
            set => _text = value ?? string.Empty;
        }

        // HOST: types characters at the end of the text; each goes through onValidateInput and '\0' drops it.
        public void Type(string characters)
        {
            foreach (var c in characters)
            {
                var added = onValidateInput != null ? onValidateInput(_text, _text.Length, c) : c;
                if (added != '\0')
                {
                    _text += added;
                }
            }
        }
    }
}
