/*
 * Provides localized UI strings: a static registry pairs each language ID with a WPF resource
 * dictionary, and lookups resolve a key against the dictionary whose ID matches the current
 * language.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WLTServer.ViewModel
{
    public class Language : WLTServer.Model.LanguageModel
    {
        private ResourceDictionary _resource;

        public Language() { }

        public ResourceDictionary Resource
        {
            get { return _resource; }
            // Stores the dictionary first, then calls RaisePropertyChanged so listeners read the
            // new value.
            set { _resource = value; RaisePropertyChanged(nameof(Resource)); }
        }
    }

    public class I18N
    {
        private static string _currentLanguage;
        private static List<Language> _languageIndex;

        static I18N()
        {
            // 语言资源在 Lang/ 下，目前只有中文
            _languageIndex = new List<Language>
            {
                new Language { LangID = "zh-CN", Resource = new ResourceDictionary { Source = new System.Uri("/WebAdm;component/Lang/zh-CN.xaml", System.UriKind.Relative) } }
            };
            _currentLanguage = "zh-CN";
        }

        /// <summary>
        /// An ID with no entry in LanguageIndex is accepted here; GetLanguageValue then returns ""
        /// for every key.
        /// </summary>
        public static string CurrentLanguage { get { return _currentLanguage; } set { if (_currentLanguage != value) _currentLanguage = value; } }
        public static List<Language> LanguageIndex { get { return _languageIndex; } }

        public static string GetLanguageValue(string key)
        {
            var rsc = LanguageIndex.Find(l => l.LangID == CurrentLanguage);
            // A missing language or a missing key both yield an empty string rather than null.
            if (rsc == null) return "";
            var obj = rsc.Resource[key];
            return obj == null ? "" : obj.ToString();
        }
    }

}
