// Stand-in for I2 Localization (I2.Loc): LocalizationManager, ScriptLocalization, Localize component; terms come from data/terms.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public class LanguageData
    {
        public string Name;
        public string Code;
    }

    public class TermData
    {
        public string Term;
        public Dictionary<string, string> Translations = new Dictionary<string, string>();

        public string GetTranslation(string language)
        {
            string value;
            return language != null && Translations.TryGetValue(language, out value) ? value : null;
        }
    }

    public class LanguageSource
    {
        public List<LanguageData> mLanguages = new List<LanguageData>();
        public List<TermData> mTerms = new List<TermData>();
        private readonly Dictionary<string, TermData> termsByName = new Dictionary<string, TermData>();

        /// <summary>
        /// allowCategoryMistmatch is ignored, and only an exact term name matches; in I2
        /// Localization the flag lets a term be found under a different category prefix.
        /// </summary>
        public TermData GetTermData(string term, bool allowCategoryMistmatch = false)
        {
            if (string.IsNullOrEmpty(term)) return null;
            TermData data;
            return termsByName.TryGetValue(term, out data) ? data : null;
        }

        internal void AddTerm(TermData data)
        {
            if (termsByName.ContainsKey(data.Term)) mTerms.RemoveAll(t => t.Term == data.Term);
            termsByName[data.Term] = data;
            mTerms.Add(data);
        }
    }

    public delegate void OnLocalizeCallback();

    public static class LocalizationManager
    {
        private const string PrefsKey = "I2 Language";
        private static readonly Dictionary<string, string> KnownCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "English", "en" }, { "Spanish", "es" }, { "French", "fr" }, { "German", "de" }, { "Italian", "it" }, { "Portuguese", "pt" },
            { "Russian", "ru" }, { "Chinese", "zh" }, { "Chinese (Simplified)", "zh-CN" }, { "Chinese (Traditional)", "zh-TW" },
            { "Japanese", "ja" }, { "Korean", "ko" }, { "Arabic", "ar" }, { "Turkish", "tr" }, { "Polish", "pl" }, { "Dutch", "nl" },
            { "Swedish", "sv" }, { "Catalan", "ca" }, { "Czech", "cs" }, { "Greek", "el" }, { "Hebrew", "he" }, { "Hindi", "hi" },
            { "Indonesian", "id" }, { "Thai", "th" }, { "Ukrainian", "uk" }, { "Vietnamese", "vi" }
        };

        public static List<LanguageSource> Sources = new List<LanguageSource>();
        public static event OnLocalizeCallback OnLocalizeEvent;

        private static bool initialized;
        private static string currentLanguage;
        private static string currentCode;

        public static void InitializeIfNeeded()
        {
            if (initialized) return;
            initialized = true;
            LoadTerms();
            string saved = PlayerPrefs.GetString(PrefsKey, string.Empty);
            string start = !string.IsNullOrEmpty(saved) && HasLanguage(saved) ? saved : null;
            if (start == null) start = HasLanguage("English") ? "English" : GetAllLanguages().FirstOrDefault() ?? "English";
            SelectLanguage(start);
        }

        private static void LoadTerms()
        {
            Sources.Clear();
            LanguageSource source = new LanguageSource();
            Sources.Add(source);
            string dataPath = null;
            try { dataPath = Engine.DataPath; } catch (Exception) { }
            string path = string.IsNullOrEmpty(dataPath) ? null : Path.Combine(dataPath, "terms.json");
            if (path == null || !File.Exists(path))
            {
                Debug.LogWarning("I2 Localization: no terms file at " + (path ?? "<no data path>"));
                source.mLanguages.Add(new LanguageData { Name = "English", Code = "en" });
                return;
            }
            JObject root = JObject.Parse(File.ReadAllText(path));
            JObject codes = root["codes"] as JObject;
            JArray languages = root["languages"] as JArray;
            if (languages != null)
            {
                foreach (JToken lang in languages)
                {
                    string name = (string)lang;
                    if (string.IsNullOrEmpty(name)) continue;
                    string code = codes != null && codes[name] != null ? (string)codes[name] : null;
                    if (code == null && !KnownCodes.TryGetValue(name, out code)) code = name.ToLowerInvariant();
                    source.mLanguages.Add(new LanguageData { Name = name, Code = code });
                }
            }
            if (source.mLanguages.Count == 0) source.mLanguages.Add(new LanguageData { Name = "English", Code = "en" });
            JObject terms = root["terms"] as JObject;
            if (terms != null)
            {
                foreach (JProperty term in terms.Properties())
                {
                    TermData data = new TermData { Term = term.Name };
                    JObject translations = term.Value as JObject;
                    if (translations != null)
                    {
                        foreach (JProperty tr in translations.Properties()) data.Translations[tr.Name] = (string)tr.Value;
                    }
                    else if (term.Value.Type == JTokenType.String)
                    {
                        data.Translations[source.mLanguages[0].Name] = (string)term.Value;
                    }
                    source.AddTerm(data);
                }
            }
        }

        private static void SelectLanguage(string language)
        {
            currentLanguage = language;
            LanguageData data = Sources.SelectMany(s => s.mLanguages).FirstOrDefault(l => l.Name == language);
            currentCode = data != null ? data.Code : null;
        }

        public static string CurrentLanguage
        {
            get { InitializeIfNeeded(); return currentLanguage; }
            set
            {
                InitializeIfNeeded();
                string language = GetSupportedLanguage(value);
                if (string.IsNullOrEmpty(language) || language == currentLanguage) return;
                SelectLanguage(language);
                PlayerPrefs.SetString(PrefsKey, language);
                LocalizeAll(true);
            }
        }

        /// <summary>
        /// Languages here carry no enabled flag, so SkipDisabled changes nothing.
        /// </summary>
        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            InitializeIfNeeded();
            return Sources.SelectMany(s => s.mLanguages).Select(l => l.Name).Distinct().ToList();
        }

        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true, bool SkipDisabled = true)
        {
            if (Initialize) InitializeIfNeeded();
            return GetSupportedLanguage(Language) != null;
        }

        public static string GetSupportedLanguage(string Language, bool ignoreDisabled = false)
        {
            if (string.IsNullOrEmpty(Language)) return null;
            List<string> all = Sources.SelectMany(s => s.mLanguages).Select(l => l.Name).ToList();
            string exact = all.FirstOrDefault(l => string.Equals(l, Language, StringComparison.OrdinalIgnoreCase));
            if (exact != null) return exact;
            int paren = Language.IndexOf('(');
            if (paren > 0)
            {
                string baseName = Language.Substring(0, paren).Trim();
                return all.FirstOrDefault(l => string.Equals(l, baseName, StringComparison.OrdinalIgnoreCase));
            }
            return null;
        }

        public static TermData GetTermData(string term)
        {
            InitializeIfNeeded();
            foreach (LanguageSource s in Sources)
            {
                TermData data = s.GetTermData(term);
                if (data != null) return data;
            }
            return null;
        }

        /// <summary>
        /// The RTL and parameter arguments are ignored, and the stored text comes back as is; I2
        /// Localization can fix right-to-left text for display and, with applyParameters, fill
        /// parameter tags in the translation.
        /// </summary>
        public static bool TryGetTranslation(string Term, out string Translation, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            Translation = null;
            if (string.IsNullOrEmpty(Term)) return false;
            TermData data = GetTermData(Term);
            string value = data == null ? null : data.GetTranslation(overrideLanguage ?? CurrentLanguage);
            if (string.IsNullOrEmpty(value)) return false;
            Translation = value;
            return true;
        }

        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            string translation;
            if (TryGetTranslation(Term, out translation, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage)) return translation;
            return Term;
        }

        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            return GetTranslation(Term, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage);
        }

        public static void LocalizeAll(bool Force = false)
        {
            List<Localize> all = new List<Localize>();
            foreach (GameObject root in Engine.AllRoots.ToList())
            {
                if (root == null) continue;
                all.AddRange(root.GetComponentsInChildren<Localize>(true));
            }
            foreach (Localize l in all)
            {
                if (l != null) l.OnLocalize(Force);
            }
            if (OnLocalizeEvent != null) OnLocalizeEvent();
        }

        public static void TestReset()
        {
            initialized = false;
            currentLanguage = null;
            currentCode = null;
            Sources.Clear();
            OnLocalizeEvent = null;
        }
    }

    public static class ScriptLocalization
    {
        public static string Get(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            return LocalizationManager.GetTranslation(Term, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage);
        }
    }

    public class Localize : MonoBehaviour
    {
        public string mTerm = string.Empty;
        public string mTermSecondary = string.Empty;
        public string FinalTerm;
        public string FinalSecondaryTerm;
        public UnityEngine.Events.UnityEvent LocalizeEvent = new UnityEngine.Events.UnityEvent();
        public static string MainTranslation;
        public static string SecondaryTranslation;
        private string lastLocalizedLanguage;

        void OnEnable()
        {
            OnLocalize(false);
        }

        public void SetTerm(string primary)
        {
            if (!string.IsNullOrEmpty(primary)) FinalTerm = mTerm = primary;
            OnLocalize(true);
        }

        public void SetTerm(string primary, string secondary)
        {
            if (!string.IsNullOrEmpty(primary)) FinalTerm = mTerm = primary;
            FinalSecondaryTerm = mTermSecondary = secondary;
            OnLocalize(true);
        }

        public void OnLocalize(bool Force = false)
        {
            if (!Force && !isActiveAndEnabled) return;
            string language = LocalizationManager.CurrentLanguage;
            if (!Force && lastLocalizedLanguage == language) return;
            string term = mTerm;
            if (string.IsNullOrEmpty(term)) term = FinalTerm;
            if (string.IsNullOrEmpty(term))
            {
                term = GetLabelText();
                if (string.IsNullOrEmpty(term)) return;
            }
            FinalTerm = term;
            lastLocalizedLanguage = language;
            string translation;
            if (!LocalizationManager.TryGetTranslation(term, out translation))
            {
                if (!string.IsNullOrEmpty(mTerm)) translation = term;
                else return;
            }
            MainTranslation = translation;
            // The secondary translation is only stored and never applied to the label; in I2
            // Localization the secondary term usually names a font that is then set on the label.
            SecondaryTranslation = string.IsNullOrEmpty(mTermSecondary) ? null : LocalizationManager.GetTranslation(mTermSecondary);
            SetLabelText(translation);
            if (LocalizeEvent != null) LocalizeEvent.Invoke();
        }

        private string GetLabelText()
        {
            TMP_Text tmp = GetComponent<TMP_Text>();
            if (tmp != null) return tmp.text;
            Text text = GetComponent<Text>();
            if (text != null) return text.text;
            TextMesh mesh = GetComponent<TextMesh>();
            if (mesh != null) return mesh.text;
            return null;
        }

        /// <summary>
        /// Only TextMeshPro, UI Text and TextMesh labels receive text, and a GameObject without any
        /// of these gets nothing; the real Localize component can also drive other targets such as
        /// images, audio sources and prefabs.
        /// </summary>
        private void SetLabelText(string value)
        {
            TMP_Text tmp = GetComponent<TMP_Text>();
            if (tmp != null) { tmp.text = value; return; }
            Text text = GetComponent<Text>();
            if (text != null) { text.text = value; return; }
            TextMesh mesh = GetComponent<TextMesh>();
            if (mesh != null) mesh.text = value;
        }
    }
}
