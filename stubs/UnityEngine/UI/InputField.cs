// Stand-in for UnityEngine.UI.InputField (engine): the entered text, kept within the character limit and validation and shown in its textComponent; a change calls onValueChanged and the end of an edit onEndEdit.
using System.Text;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            PhonePad,
            EmailAddress
        }

        public enum CharacterValidation
        {
            None,
            EmailAddress
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        /// <summary>
        /// Nothing here invokes onEndEdit; Unity's InputField invokes it when editing ends.
        /// </summary>
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public int characterLimit;
        /// <summary>
        /// Only stored: unlike Unity, setting contentType here does not also set
        /// characterValidation.
        /// </summary>
        public ContentType contentType;
        public CharacterValidation characterValidation;
        public Text textComponent;
        private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set
            {
                string next = Validate(value ?? "");
                if (next == m_Text)
                {
                    return;
                }
                m_Text = next;
                if (textComponent != null)
                {
                    textComponent.text = next;
                }
                onValueChanged.Invoke(next);
            }
        }

        private string Validate(string input)
        {
            StringBuilder kept = new StringBuilder();
            foreach (char c in input)
            {
                if (characterLimit > 0 && kept.Length >= characterLimit)
                {
                    break;
                }
                if (characterValidation == CharacterValidation.EmailAddress && !IsEmailChar(c, kept))
                {
                    continue;
                }
                kept.Append(c);
            }
            return kept.ToString();
        }

        private static bool IsEmailChar(char c, StringBuilder kept)
        {
            if (c == '@')
            {
                return kept.ToString().IndexOf('@') < 0;
            }
            return (c < 128 && char.IsLetterOrDigit(c)) || "!#$%&'*+-/=?^_`{|}~.".IndexOf(c) >= 0;
        }
    }
}
