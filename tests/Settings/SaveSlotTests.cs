/*
 * Exercises the menu's save screen through clicks, with BuildSaveScreen assembling three slot
 * cards with their texts, buttons and art. The tests select, delete and hide, then read the card
 * texts, the slot in play in WickedSaveManager, the slot's files under DataPath, and its copy in
 * the steam remote folder. Delete goes through the confirm popup and either confirms or cancels.
 * Progress saved in slot 1 must come back after Restart, while a deleted slot stays empty.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Settings
{
    public class SaveSlotTests : SettingsTest
    {
        private SaveScreen screen;

        private List<SaveScreen.SaveSlot> Slots => screen.SaveSlots;

        /// <summary>
        /// A slot's files match LocalSave_{slot}_*.king inside its own Save Slot folder, and after
        /// deletion none may remain.
        /// </summary>
        private string[] SlotFiles(int slot) => Directory.GetFiles(Path.Combine(DataPath, "Saves", "Save Slot " + slot), $"LocalSave_{slot}_*.king");

        /// <summary>
        /// The cloud copy counts as present when a LocalSave_{slot} file exists under the steam
        /// remote folder.
        /// </summary>
        private bool InCloud(int slot) => File.Exists(Path.Combine(DataPath, "steam", "remote", "LocalSave_" + slot));

        private void StartInMenu()
        {
            Phrases("EN", ("svs_Empty", "Empty"), ("DeleteSaveSlot", "Delete this save?"), ("Opt_Confirm", "Yes"), ("Opt_Cancel", "No"));
            Start();
            screen = BuildSaveScreen();
            // Three frames let the screen fill its cards before the tests read them.
            Engine.RunFrames(3);
        }

        /// <summary>
        /// The menu's save screen: three slot cards, each with its texts, its select and delete buttons and its art.
        /// </summary>
        private static SaveScreen BuildSaveScreen()
        {
            var canvas = new GameObject("Save Screen");
            var slots = new List<SaveScreen.SaveSlot>();
            // Slots are numbered from 1 and each delete button carries that number as SlotIndex,
            // while the list is indexed from 0, so slot i is Slots[i - 1].
            for (int i = 1; i <= 3; i++)
            {
                GameObject card = Boot.Child(canvas, "Slot " + i);
                var select = Boot.LabelledButton(card, "Select");
                select.gameObject.AddComponent<Navigate_Button>();
                var delete = Boot.LabelledButton(card, "Delete");
                delete.gameObject.AddComponent<DeleteSaveSlotButton>().SlotIndex = i;
                slots.Add(new SaveScreen.SaveSlot
                {
                    playTimeTxt = Ui<TextMeshProUGUI>(Boot.Child(card, "Time"), "Value"), dateTxt = Ui<TextMeshProUGUI>(card, "Date"),
                    challengesTxt = Ui<TextMeshProUGUI>(Boot.Child(card, "Challenges"), "Value"), maxLoopsTxt = Ui<TextMeshProUGUI>(card, "Loops"),
                    runsTxt = Ui<TextMeshProUGUI>(card, "Runs"), progressTxt = Ui<TextMeshProUGUI>(Boot.Child(card, "Progress"), "Value"),
                    deleteButton = delete, selectSaveButton = select, BGSlot = Ui<Image>(card, "Background"), crownArt = Ui<Image>(card, "Crown")
                });
            }
            return Build<SaveScreen>(canvas, "Save Screen", ("saveSlots", slots), ("hideTextButton", Boot.LabelledButton(canvas, "Hide")),
                ("icon", Ui<Image>(canvas, "Icon")), ("bgSprites", Enumerable.Range(0, 6).Select(i => BootAssets.Sprite("Zone " + i)).ToList()));
        }

        private void Delete(int slot, bool confirm = true)
        {
            // The slot number is 1-based and is turned into the list index. Five frames let the
            // popup open before its button is clicked.
            Click(Slots[slot - 1].deleteButton);
            Engine.RunFrames(5);
            ConfirmScreenManager popup = ConfirmScreenManager.instance;
            Click(confirm ? popup.confirmButton : popup.cancelButton);
        }

        [Fact]
        public void ChoosingASlotSwitchesTheProgressAndDeletingAnotherEmptiesItsCard()
        {
            StartInMenu();
            ZonesManager.Instance.CompleteZoneWithHero(ZoneId.Forest, DifficultyOptions.Normal, "king");
            // The crown total is kept as text so it can be compared with the progress label, after
            // switching back and after the restart.
            string crowns = ZonesManager.GetTotalCrowns().ToString();
            WickedSaveManager.Instance.SaveAll();
            screen.UpdateUI();
            Engine.RunFrames(2);
            // Slot 1 shows zero play time and the crown total, and slot 2 is empty. The used card
            // is white and the empty one gray.
            Assert.Equal(("00:00:00", crowns, "Empty"), (Slots[0].playTimeTxt.text, Slots[0].progressTxt.text, Slots[1].dateTxt.text));
            Assert.Equal((Color.white, Color.gray), (Slots[0].BGSlot.color, Slots[1].BGSlot.color));

            // Selecting slot 2 switches the progress to it, so the crown total falls to 0 and its
            // card now shows as used.
            Click(Slots[1].selectSaveButton);
            Assert.Equal(2, WickedSaveManager.CurrentSaveSlot);
            Assert.Equal(0, ZonesManager.GetTotalCrowns());
            Assert.Equal(("00:00:00", "0", Color.white), (Slots[1].playTimeTxt.text, Slots[1].progressTxt.text, Slots[1].BGSlot.color));
            Click(Slots[0].selectSaveButton);
            Assert.Equal((1, crowns), (WickedSaveManager.CurrentSaveSlot, ZonesManager.GetTotalCrowns().ToString()));

            // Deleting slot 2 while slot 1 is in play leaves the current slot alone and removes
            // slot 2's files and cloud copy.
            Delete(2);
            Assert.Equal(("Delete this save?", "Yes"), (ConfirmScreenManager.instance.messageText.text,
                ConfirmScreenManager.instance.confirmButton.GetComponentInChildren<TextMeshProUGUI>().text));
            Assert.Equal((1, "Empty"), (WickedSaveManager.CurrentSaveSlot, Slots[1].dateTxt.text));
            Assert.Empty(SlotFiles(2));
            Assert.False(InCloud(2));

            // The hide button hides the cards' text groups, seen here through the time value's
            // parent.
            Click(screen.hideTextButton);
            Assert.False(Slots[0].playTimeTxt.transform.parent.gameObject.activeSelf);

            Restart();
            screen = BuildSaveScreen();
            Engine.RunFrames(3);
            Assert.Equal((crowns, "Empty"), (Slots[0].progressTxt.text, Slots[1].dateTxt.text));
            AssertRanClean();
        }
    
        [Fact]
        public void DeletingTheSlotInPlayMovesToTheNextAfterTheConfirmOnly()
        {
            StartInMenu();
            Click(Slots[2].selectSaveButton);
            // Cancelling keeps slot 3 in play with its files, and the popup closes.
            Delete(3, confirm: false);
            Assert.Equal(3, WickedSaveManager.CurrentSaveSlot);
            Assert.NotEmpty(SlotFiles(3));
            Assert.False(ConfirmScreenManager.instance.IsScreenOpen());

            // The slot in play is left first: from the third, play goes round to the first.
            Delete(3);
            Assert.Equal(1, WickedSaveManager.CurrentSaveSlot);
            Assert.Empty(SlotFiles(3));
            Assert.Equal(("Empty", Color.white), (Slots[2].dateTxt.text, Slots[0].BGSlot.color));
            Click(Slots[1].selectSaveButton);
            // Deleting slot 2 while it is in play moves play to the next slot, 3.
            Delete(2);
            Assert.Equal(3, WickedSaveManager.CurrentSaveSlot);
            Assert.Empty(SlotFiles(2));

            // While a warning shows, the delete button opens no confirmation.
            WarningManager.SetMessage("Busy");
            // The warning shown just before stops the delete button from opening the confirm
            // popup.
            Click(Slots[2].deleteButton);
            Engine.RunFrames(5);
            Assert.False(ConfirmScreenManager.instance.IsScreenOpen());
            AssertRanClean();
        }
    }
}
