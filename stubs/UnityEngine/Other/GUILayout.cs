// Stand-in for Unity's immediate-mode GUI (UnityEngine: GUILayout, GUIStyle, GUILayoutOption). Holds only what
// src/ calls. Nothing is drawn and nothing is ever pressed: a button answers false, a text field gives back its
// text cut to its maximum length.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal GUILayoutOption()
        {
        }
    }

    public sealed class GUIStyle
    {
        private readonly string m_Name;

        internal GUIStyle(string name)
        {
            m_Name = name;
        }

        public static implicit operator GUIStyle(string str)
        {
            return new GUIStyle(str);
        }
    }

    public class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return false;
        }

        public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options)
        {
            if (text == null)
            {
                return string.Empty;
            }
            if (maxLength > 0 && text.Length > maxLength)
            {
                return text.Substring(0, maxLength);
            }
            return text;
        }
    }
}
