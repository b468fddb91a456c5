// Stand-in for Smart Localization (namespace SmartLocalization): LanguageManager.Instance,
// ChangeLanguage(code) and RawTextDatabase, as src uses them, over the language files shipped in
// src/Resources/Localization (<code>.json, a flat object of key -> text). Only English ships;
// any other code falls back to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace SmartLocalization
{
    public class LanguageManager
    {
        public const string DefaultLanguage = "en";

        static LanguageManager instance;

        public static LanguageManager Instance => instance ?? (instance = new LanguageManager());

        LanguageManager()
        {
            ChangeLanguage(DefaultLanguage);
        }

        /// <summary>Every text of the loaded language, by key.</summary>
        public Dictionary<string, string> RawTextDatabase { get; private set; }

        public static string LanguageFile(string languageCode) =>
            Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", languageCode + ".json");

        public void ChangeLanguage(string languageCode)
        {
            var code = languageCode ?? "";
            bool plainCode = code.Length > 0 && code.All(c => char.IsLetterOrDigit(c) || c == '-');
            if (!plainCode || !File.Exists(LanguageFile(code)))
                code = DefaultLanguage;
            RawTextDatabase = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(LanguageFile(code)));
        }
    }

    /// <summary>A language the app offers (src only declares a list of them).</summary>
    public class SmartCultureInfo
    {
    }
}
