/*
 * Builds the level label once at start from map progress, with an optional loop prefix.
 */
using TMPro;
using UnityEngine;

public class LevelIndicator : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI textBox;

    private void Start()
    {
        textBox.text = "";
        if (WickedSaveManager.CurrentGameMode == "Tutorial")
        {
            // The tutorial shows the layer plus one out of a fixed 4, so layer 2 reads "Level
            // 3/4".
            textBox.text += Lean.Localization.LeanLocalization.GetTranslationText("Level") + " " + (MapGlobalInfo.GetCurrentLayer() + 1) + "/" + 4;
            return;
        }
        // The prefix appears from the second loop on, so currentLoop 1 is shown as loop 2.
        if (MapGlobalInfo.currentLoop > 0)
        {
            textBox.text += Lean.Localization.LeanLocalization.GetTranslationText("LoopButtonTooltip") + " " + (MapGlobalInfo.currentLoop + 1) + " - ";
        }
        int extraLoops = MapGlobalInfo.GetExtraLoopRooms();

        // The last layer shows a fixed "Level 0/12", and the layer before it shows "Boss".
        if (MapGlobalInfo.IsLayerLast())
        {
            textBox.text += Lean.Localization.LeanLocalization.GetTranslationText("Level") + " 0/" + 12;
            return;
        }

        if (MapGlobalInfo.IsLayerLast(1))
        {
            textBox.text += Lean.Localization.LeanLocalization.GetTranslationText("Boss");
            return;
        }
        // Extra loop rooms raise both numbers: layer 3 with 2 extra rooms gives "Level 6/14".
        textBox.text += Lean.Localization.LeanLocalization.GetTranslationText("Level") + " " + (MapGlobalInfo.GetCurrentLayer() + 1 + extraLoops) + "/" + (12 + extraLoops);
    }
}
