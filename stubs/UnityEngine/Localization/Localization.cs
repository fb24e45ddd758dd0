// Stand-in for Unity's Localization package (UnityEngine.Localization: LocaleIdentifier, Locale;
// UnityEngine.Localization.Settings: LocalizationSettings, ILocalesProvider). Holds only what src/ calls: every
// identifier has a locale, and the selected one is kept. The project's own tables do the translating.
using System.Collections.Generic;

namespace UnityEngine.Localization
{
    public struct LocaleIdentifier
    {
        private readonly string m_Code;

        public LocaleIdentifier(string code)
        {
            m_Code = code ?? string.Empty;
        }

        public string Code
        {
            get { return m_Code ?? string.Empty; }
        }
    }

    public class Locale : ScriptableObject
    {
        internal LocaleIdentifier m_Identifier;
    }
}

namespace UnityEngine.Localization.Settings
{
    public interface ILocalesProvider
    {
        Locale GetLocale(LocaleIdentifier id);
    }

    public class LocalizationSettings : ScriptableObject
    {
        private static ILocalesProvider s_AvailableLocales = new LocalesProvider();

        public static ILocalesProvider AvailableLocales
        {
            get { return s_AvailableLocales; }
            set { s_AvailableLocales = value; }
        }

        public static Locale SelectedLocale { get; set; }

        // Holds one locale per code, made the first time it is asked for.
        private sealed class LocalesProvider : ILocalesProvider
        {
            private readonly Dictionary<string, Locale> m_Locales = new Dictionary<string, Locale>();

            public Locale GetLocale(LocaleIdentifier id)
            {
                Locale locale;
                if (!m_Locales.TryGetValue(id.Code, out locale) || locale == null)
                {
                    locale = new Locale();
                    locale.m_Identifier = id;
                    locale.name = id.Code;
                    m_Locales[id.Code] = locale;
                }
                return locale;
            }
        }
    }
}
