/*
 * Maps each supported language to its two-letter locale code and back, used for file names, header
 * lookup and system-locale detection.
 */
using Evravan.Forms.Models;
using System.Collections.Generic;
using System.Linq;

namespace Evravan.Forms.Services
{
    public static class SupportedLanguageMethods
    {
        static readonly IDictionary<SupportedLanguage, string> LangLocaleDic = new Dictionary<SupportedLanguage, string>()
        {
            { SupportedLanguage.Dutch, "nl" },
            { SupportedLanguage.German, "de" },
            { SupportedLanguage.English, "en" },
            { SupportedLanguage.Italian, "it" },
            { SupportedLanguage.French, "fr" },
            { SupportedLanguage.Chinese, "cn" },
            { SupportedLanguage.Russian, "ru" },
            { SupportedLanguage.Spanish, "es" },
            { SupportedLanguage.Portuguese, "pt" }
        };

    public static SupportedLanguage LanguageFromLocale(this string locale)
    {
        // An unknown locale, such as "xx", matches no entry, so FirstOrDefault yields a default
        // pair whose Key is the enum's zero value.
        return LangLocaleDic.FirstOrDefault(x => x.Value == locale).Key;
    }

    public static string LocaleFromLanguage(this SupportedLanguage language)
    {
        // A language not listed in LangLocaleDic throws KeyNotFoundException here, rather than
        // returning null.
        return LangLocaleDic[language];
    }
    }
}
