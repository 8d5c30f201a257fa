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
            set { _resource = value; RaisePropertyChanged(nameof(_resource)); }
        }
    }

    public class I18N
    {
        private static string _currentLanguage;
        private static List<Language> _languageIndex;

        public static string CurrentLanguage { get { return _currentLanguage; } set { if (_currentLanguage != value) _currentLanguage = value; } }
        public static List<Language> LanguageIndex { get { return _languageIndex; } }

        public static string GetLanguageValue(string key)
        {
            // LanguageIndex must be filled before any lookup, since a null list throws here. The
            // first language whose LangID equals CurrentLanguage is used.
            var rsc = LanguageIndex.Find(l => l.LangID == CurrentLanguage);
            if (rsc == null) return "";
            // A missing key gives null rather than throwing, so it becomes an empty string.
            // Resource itself must already be set.
            var obj = rsc.Resource[key];
            return obj == null ? "" : obj.ToString();
        }
    }

}
