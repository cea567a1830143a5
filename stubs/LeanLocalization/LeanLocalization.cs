// Stand-in for the Lean Localization asset (Lean.Localization): the current language (kept in PlayerPrefs), a phrase table per language, translations and change events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Localization
{
    public class LeanLocalization : MonoBehaviour
    {
        private const string DefaultLanguage = "EN";
        private const string SaveKey = "LeanLocalization.CurrentLanguage";
        private static readonly Dictionary<string, Dictionary<string, object>> phrases = new Dictionary<string, Dictionary<string, object>>();
        private static string currentLanguage;

        public static event Action OnLocalizationChanged;

        public static string CurrentLanguage
        {
            get => currentLanguage ??= PlayerPrefs.GetString(SaveKey, DefaultLanguage);
            set => SetCurrentLanguageAll(value);
        }

        public static void SetCurrentLanguageAll(string newLanguage)
        {
            PlayerPrefs.SetString(SaveKey, newLanguage);
            if (newLanguage == CurrentLanguage) return;
            currentLanguage = newLanguage;
            UpdateTranslations();
        }

        // A new run reads the language from PlayerPrefs again; the phrases are the scene's data and stay.
        internal static void Reset() => currentLanguage = null;

        public static void UpdateTranslations() => OnLocalizationChanged?.Invoke();

        // Not part of the asset (whose phrases live in the scene): fills the phrase table; call UpdateTranslations after. Data is text, or an asset such as a font.
        public static void AddPhrase(string language, string name, object data)
        {
            if (!phrases.TryGetValue(language, out Dictionary<string, object> table)) phrases[language] = table = new Dictionary<string, object>();
            table[name] = data;
        }

        // A phrase missing from the current language is taken from the default language.
        public static LeanTranslation GetTranslation(string name)
        {
            if (name == null) return null;
            foreach (string language in new[] { CurrentLanguage, DefaultLanguage })
            {
                if (phrases.TryGetValue(language, out Dictionary<string, object> table) && table.TryGetValue(name, out object data)) return new LeanTranslation(data);
            }
            return null;
        }

        // The game's version takes a variant suffix ("_duel"): the variant phrase wins when it exists. There are no tokens to replace.
        public static string GetTranslationText(string name, string variant = "", string fallback = null, bool replaceTokens = true)
        {
            if (!string.IsNullOrEmpty(variant) && GetTranslation(name + variant)?.Data is string text) return text;
            return GetTranslation(name)?.Data is string plain ? plain : fallback;
        }
    }

    public class LeanTranslation
    {
        public object Data;

        internal LeanTranslation(object data)
        {
            Data = data;
        }

        public static string FormatText(string rawText, string currentText = null, LeanLocalizedBehaviour handler = null, GameObject owner = null) => rawText ?? currentText;
    }

    public abstract class LeanLocalizedBehaviour : MonoBehaviour
    {
        [SerializeField] private string translationName;

        public abstract void UpdateTranslation(LeanTranslation translation);

        public void UpdateLocalization() => UpdateTranslation(LeanLocalization.GetTranslation(translationName));

        protected virtual void OnEnable()
        {
            LeanLocalization.OnLocalizationChanged += UpdateLocalization;
            UpdateLocalization();
        }

        protected virtual void OnDisable()
        {
            LeanLocalization.OnLocalizationChanged -= UpdateLocalization;
        }
    }
}
