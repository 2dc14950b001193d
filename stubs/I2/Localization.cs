// Stand-in for I2 Localization (I2.Loc): the languages of src/LanguageManager.cs, the current language
// kept in the "I2 Language" pref, and terms looked up by key. No translations ship with the stand-in:
// a term the code asks for is added with its key as the text in every language.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public class TermData
    {
        public string Term;
        public string[] Languages;
    }

    public class LanguageSourceData
    {
        public List<TermData> mTerms = new List<TermData>();
    }

    public static class LocalizationManager
    {
        static readonly List<string> languages = new List<string> { "English (United Kingdom)", "Chinese (Simplified)", "Chinese (Traditional)" };

        public static List<LanguageSourceData> Sources = new List<LanguageSourceData> { new LanguageSourceData() };

        /// <summary>Raised when the current language changes, so every Localize shows the new text.</summary>
        public static event Action OnLocalizeEvent;

        public static string CurrentLanguage
        {
            get { return Supported(PlayerPrefs.GetString("I2 Language", "")) ?? languages[0]; }
            set
            {
                string language = Supported(value);
                if (language == null || language == CurrentLanguage)
                    return;
                PlayerPrefs.SetString("I2 Language", language);
                if (OnLocalizeEvent != null)
                    OnLocalizeEvent();
            }
        }

        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            return new List<string>(languages);
        }

        /// <summary>AllowDiscartingRegion lets "Chinese" match "Chinese (Simplified)".</summary>
        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true)
        {
            return languages.Contains(Language) || (AllowDiscartingRegion && Supported(Language) != null);
        }

        public static string GetTranslation(string Term)
        {
            if (string.IsNullOrEmpty(Term))
                return "";
            TermData data = null;
            foreach (LanguageSourceData source in Sources)
                data = data ?? source.mTerms.Find(t => t.Term == Term);
            if (data == null)
            {
                data = new TermData { Term = Term, Languages = languages.ConvertAll(l => Term).ToArray() };
                Sources[0].mTerms.Add(data);
            }
            return data.Languages[languages.IndexOf(CurrentLanguage)];
        }

        static string Supported(string language)
        {
            if (string.IsNullOrEmpty(language))
                return null;
            if (languages.Contains(language))
                return language;
            string plain = Plain(language);
            return languages.Find(l => Plain(l) == plain);
        }

        static string Plain(string language)
        {
            int region = language.IndexOf('(');
            return (region < 0 ? language : language.Substring(0, region)).Trim();
        }
    }

    /// <summary>Shows its term's translation in the Text or TextMeshProUGUI on the same object.</summary>
    public class Localize : MonoBehaviour
    {
        public string mTerm = "";

        public string Term
        {
            get { return mTerm; }
            set { SetTerm(value); }
        }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize();
        }

        public void OnLocalize()
        {
            if (string.IsNullOrEmpty(mTerm))
                return;
            string text = LocalizationManager.GetTranslation(mTerm);
            Text label = GetComponent<Text>();
            if (label != null)
                label.text = text;
            TextMeshProUGUI tmp = GetComponent<TextMeshProUGUI>();
            if (tmp != null)
                tmp.text = text;
        }

        void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent += OnLocalize;
            OnLocalize();
        }

        void OnDisable()
        {
            LocalizationManager.OnLocalizeEvent -= OnLocalize;
        }
    }
}
