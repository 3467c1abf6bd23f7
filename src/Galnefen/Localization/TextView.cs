using System;
using TMPro;
using UnityEngine;

namespace Galnefen.Localization
{
    /// <summary>
    /// Shows a localized string, filled with its arguments, on the TextMeshPro text of its
    /// GameObject, and reports every new string through onStringChanged.
    /// </summary>
    public class TextView : MonoBehaviour
    {
        [SerializeField, TextArea] private string key;

        private object[] arguments;
        private TMP_Text textComponent;

        public event Action<string> onStringChanged;

        /// <summary>
        /// The key (or format string) shown; setting it shows it with the current arguments.
        /// </summary>
        public string localizedString
        {
            get => key;
            set
            {
                key = value;
                Refresh();
            }
        }

        public TMP_Text text => textComponent != null ? textComponent : textComponent = GetComponent<TMP_Text>();

        private void OnEnable()
        {
            Refresh();
        }

        public void SetString(string localizedString, params object[] arguments)
        {
            key = localizedString;
            this.arguments = arguments;
            Refresh();
        }

        /// <summary>
        /// Keeps the key and shows it with new arguments.
        /// </summary>
        public void SetArguments(params object[] arguments)
        {
            this.arguments = arguments;
            Refresh();
        }

        private void Refresh()
        {
            var str = Localizer.Format(key, arguments);
            if (text != null)
                text.text = str;
            onStringChanged?.Invoke(str);
        }
    }
}
