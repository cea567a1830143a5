/*
 * Checks that choosing a language drives the menu's localized texts and is kept in PlayerPrefs.
 * Each test registers phrases per language, starts the boot scene, and builds localized texts the
 * way a scene holds them. The first test picks Portuguese from the language panel and checks it
 * again after Restart. The second covers a text with no phrase, and a language code with no entry.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Settings
{
    public class LanguageTests : SettingsTest
    {
        /// <summary>
        /// A menu text that the scene localizes, with the text it was given in the editor.
        /// </summary>
        private static TextMeshProUGUI LocalizedText(string phrase, string editorText)
        {
            // The object stays inactive while the components are added and deserialized, so the
            // localizer already has translationName set when it wakes on SetActive(true).
            var go = new GameObject(phrase);
            go.SetActive(false);
            var text = Inspector.Deserialize(go.AddComponent<TextMeshProUGUI>());
            text.text = editorText;
            Inspector.Deserialize(go.AddComponent<LeanLocalizedTextMeshProUGUIAttachText>()).Set("translationName", phrase);
            go.SetActive(true);
            return text;
        }

        [Fact]
        public void ChoosingALanguageTranslatesTheMenuAndIsKeptAfterARestart()
        {
            // Both languages carry Default, because after the restart the vsync display must show
            // the chosen language's version of it.
            Phrases("EN", ("menuPlay", "Play"), ("Default", "Uncapped"));
            Phrases("PT", ("menuPlay", "Jogar"), ("Default", "Sem limite"));
            Start();
            var play = LocalizedText("menuPlay", "");
            Options options = OpenOptions();
            Assert.Equal("Play", play.text);

            Click(options.OpenLanguages);
            GameObject panel = (GameObject)Inspector.Get(LanguageManager.instance, "panel");
            Assert.True(panel.activeSelf);
            var trigger = new GameObject("Language Buttons").AddComponent<LanguageChangeWithTrigger>();
            // The call targets a Unity object, so the Button helper wires it as a persistent
            // listener, as the inspector would.
            Click(Button(panel, "Português", () => trigger.SetLanguage("PT")));
            Assert.Equal(("PT", "Jogar", "Português"), (LeanLocalization.CurrentLanguage, play.text, LanguageManager.instance.languageSelected.text));
            Press(Keys.escapeKey);
            Assert.False(panel.activeSelf);

            Restart();
            Assert.Equal(("PT", "Português"), (LeanLocalization.CurrentLanguage, LanguageManager.instance.languageSelected.text));
            Assert.Equal("Jogar", LocalizedText("menuPlay", "").text);
            OpenOptions();
            Assert.Equal("Sem limite", ((TMP_Text)Inspector.Get(Scene.Get<VsyncFpsType>(), "display")).text);
            AssertRanClean();
        }

        [Fact]
        public void WithoutAPhraseTheTextGivenIsShownAndAnUnknownCodeNamesNoLanguage()
        {
            Start();
            Assert.Equal("Jogar", LocalizedText("menuUntranslated", "Jogar").text);
            WarningManager.SetMessage("No phrase for this");
            Assert.Equal("No phrase for this", ((TMP_Text)Inspector.Get(WarningManager.Instance, "message")).text);

            // XX has no language entry, so the selected-language label ends up empty, yet the code
            // is still stored under LanguageSavedPath.
            LanguageManager.instance.SetLanguageSelected("XX");
            Assert.Equal("", LanguageManager.instance.languageSelected.text);
            Assert.Equal("XX", PlayerPrefs.GetString("LanguageSavedPath"));
            AssertRanClean();
        }
    }
}
