/*
 * Builds one colored line showing the current game mode's rarity percentages, in the order common
 * | rare | epic | legendary, each wrapped in a TMP color tag from ColorManager. The text is filled
 * once at Start.
 */
using TMPro;
using UnityEngine;

public class ShopPercentageChance : MonoBehaviour
{
    [SerializeField] TMP_Text textbox;

    void Start()
    {
        if (!textbox)
            return;

        // The tuple's items are read in reverse, Item4 as common through Item1 as legendary, to
        // match the color keys below.
        var p = ItemManager.GetGamemodeRarity();

        string hex = ColorManager.Instance.GetKeyHex("common");
        textbox.text = "<color=" + hex + ">" + p.Item4 + "%</color> | ";
        hex = ColorManager.Instance.GetKeyHex("rare");
        textbox.text += "<color=" + hex + ">" + p.Item3 + "%</color> | ";
        hex = ColorManager.Instance.GetKeyHex("epic");
        textbox.text += "<color=" + hex + ">" + p.Item2 + "%</color> | ";
        hex = ColorManager.Instance.GetKeyHex("legendary");
        textbox.text += "<color=" + hex + ">" + p.Item1 + "%</color> ";
    }
}
