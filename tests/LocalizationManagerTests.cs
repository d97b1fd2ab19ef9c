using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

namespace sytevik.Tests
{
    /// <summary>
    /// The languages job. CurrentLanguage is process-wide, so every test here that changes it
    /// restores it, and they all stay in this one class so they never run in parallel.
    /// </summary>
    // Shares a collection with the renderer tests: both depend on the static current language.
    [Collection("Current language")]
    public class LocalizationManagerTests
    {
        private static void WithLanguage(AppLanguage language, Action action)
        {
            AppLanguage saved = LocalizationManager.CurrentLanguage;
            try
            {
                LocalizationManager.CurrentLanguage = language;
                action();
            }
            finally
            {
                LocalizationManager.CurrentLanguage = saved;
            }
        }

        [Fact]
        public void T_UsesCurrentLanguageThenEnglishThenTheKey()
        {
            WithLanguage(AppLanguage.German, () =>
            {
                Assert.Equal("Testlizenz ({0} Tage)", LocalizationManager.T("label.trialStatus"));
                // No table holds this key, so German falls past English to the key.
                Assert.Equal("msg.noSuchKey", LocalizationManager.T("msg.noSuchKey"));
                Assert.Equal("", LocalizationManager.T("  "));
            });

            // No real table lacks an English key, so a language without a table reaches English.
            WithLanguage((AppLanguage)99, () =>
                Assert.Equal("trial license ({0} days)", LocalizationManager.T("label.trialStatus")));
        }

        [Fact]
        public void TF_FillsPlaceholdersOfTheTranslatedText()
        {
            WithLanguage(AppLanguage.Dutch, () =>
                Assert.Equal("Berichten meten... 40 / 300", LocalizationManager.TF("msg.loading.measureMessages", 40, 300)));
        }

        [Fact]
        public void EverySupportedLanguageHasEveryEnglishKey()
        {
            var tables = (Dictionary<AppLanguage, Dictionary<string, string>>)typeof(LocalizationManager)
                .GetField("_translations", BindingFlags.NonPublic | BindingFlags.Static)
                .GetValue(null);
            var english = tables[AppLanguage.English].Keys;

            var problems = new List<string>();
            foreach (AppLanguage language in LocalizationManager.GetSupportedLanguages())
            {
                if (!tables.TryGetValue(language, out var table))
                {
                    problems.Add(language + ": no table");
                    continue;
                }
                var missing = english.Where(key => !table.ContainsKey(key)).ToList();
                if (missing.Count > 0)
                    problems.Add(language + " misses " + string.Join(", ", missing));
            }

            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems));
        }
    }
}
