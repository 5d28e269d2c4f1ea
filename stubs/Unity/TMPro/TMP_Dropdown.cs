// Stand-in for TMPro.TMP_Dropdown (TextMesh Pro): option list with the selected index and its change event.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TMP_Dropdown : MonoBehaviour
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string _text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                _text = text;
            }

            public string text
            {
                get => _text;
                set => _text = value;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private List<OptionData> _options = new List<OptionData>();
        [SerializeField] private int _value;

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public List<OptionData> options
        {
            get => _options;
            set => _options = value;
        }

        public int value
        {
            get => _value;
            set
            {
                var clamped = _options.Count == 0 ? 0 : Math.Clamp(value, 0, _options.Count - 1);
                if (clamped == _value)
                {
                    return;
                }

                // Unlike TMP_Dropdown, which also refreshes its caption to show the newly chosen
                // option, this stub only stores the index and fires the event.
                _value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }

        public void ClearOptions()
        {
            _options.Clear();
            _value = 0;
        }
    }
}
