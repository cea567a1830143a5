/*
 * Builds a settings checkbox around CheckBoxCloudEnabler and checks that toggling it flips Steam's
 * cloud setting. It also checks that SaveAll writes the cloud copy of GlobalSave only while the
 * setting is on.
 */
using System.IO;
using Steamworks;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Duel
{
    public class CloudSaveTests : DuelTest
    {
        // Job 4: the settings checkbox shows Steam's cloud state and switches the cloud copies of the saves off and on.
        [Fact]
        public void TheCloudCheckboxTurnsSteamCloudSavesOffAndOn()
        {
            Play();
            string cloudCopy = Path.Combine(DataPath, "steam", "remote", "GlobalSave");
            Assert.True(File.Exists(cloudCopy));
            var box = new GameObject("Cloud Saves");
            // The box stays inactive until the listener is attached, and activating it makes the
            // toggle show the cloud state.
            box.SetActive(false);
            var toggle = box.AddComponent<Toggle>();
            UnityEventTools.AddPersistentListener(toggle.onValueChanged, box.AddComponent<CheckBoxCloudEnabler>().SetValue);
            box.SetActive(true);
            Assert.True(toggle.isOn);

            Click(toggle);
            Assert.False(SteamRemoteStorage.IsCloudEnabledForApp());
            // The copy is deleted first, so its absence after SaveAll shows nothing was written.
            File.Delete(cloudCopy);
            WickedSaveManager.Instance.SaveAll();
            Assert.False(File.Exists(cloudCopy));

            box.SetActive(false);
            // Reactivating the box makes the toggle read the now disabled state.
            box.SetActive(true);
            Assert.False(toggle.isOn);
            Click(toggle);
            WickedSaveManager.Instance.SaveAll();
            Assert.True(File.Exists(cloudCopy));
            AssertRanClean();
        }
    }
}
