/*
 * Lets a skin choose the floating text and its color. On the effect's first play it reads the skin
 * data, picks one of the non-null strings looked up from skinTexts, and sets the color from either
 * the main skin color or a named one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FloatingTextSkinAddon : MonoBehaviour
{
    [SerializeField]
    private FloatingTextEffect floatingTextEffect;
    [SerializeField]
    private SkinController skinController;
    [SerializeField]
    private List<string> skinTexts = new List<string>();
    [SerializeField]
    private string skinColor = "";
    [SerializeField]
    private bool useCharacterSkin;

    private bool set;

    private void OnEnable() => floatingTextEffect.OnBeforePlay += FirstSet;
    private void OnDisable() => floatingTextEffect.OnBeforePlay -= FirstSet;

    private void FirstSet()
    {
        // The set flag makes this run once per component lifetime, so re-enabling does not reapply
        // it. A missing skinController leaves set false, so later plays try again.
        if (set || !skinController) return;

        set = true;

        SkinData skinData = skinController.GetSkinData();

        IEnumerable<string> skinStringOptions = skinTexts.Select(x => skinData.GetString(x)).Where(x => x != null);
        Color color = useCharacterSkin ? skinData.GetMainColor() : skinData.GetColor(skinColor, false);

        SetUp(skinStringOptions, color);
    }

    private void SetUp(IEnumerable<string> strings, Color color)
    {
		// With no strings found, the effect keeps its current text, but the color is still
		// replaced.
		if (!strings.IsEmpty())
			floatingTextEffect.SetText(strings.Random());

		floatingTextEffect.SetColor(color);
    }
}
