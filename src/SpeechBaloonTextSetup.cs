/*
 * Shows localized speech-balloon text and advances it on each click. The text comes from keys
 * "ItemsSpeech0", "ItemsSpeech1" and so on, and only the count of textToDisplay is read. In
 * sequence mode the balloon starts at index 0. Otherwise it shows one random entry. A click past
 * the end, or any click in random mode, destroys the whole root object.
 */
using Lean.Localization;

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using Random = UnityEngine.Random;

public class SpeechBaloonTextSetup : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private TMP_Text textBox;
    [TextArea(2, 5)] [SerializeField] private List<string> textToDisplay;
    [SerializeField] private bool isSequence = true;
    [SerializeField] private bool disableClickingInItem;

    int index;

    private void Start()
    {
        if (textToDisplay.Count > 0)
        {
            if (isSequence)
            {
                // Literal "\n" sequences in the translation are turned into real line breaks
                // before color tags are replaced.
                textBox.text = ColorManager.Instance.ReplaceColorTags(LeanLocalization.GetTranslationText("ItemsSpeech" + index.ToString(), "", null, true).Replace("\\n", "\n"));
            }
            else
            {
                // The integer Random.Range returns 0..Count, and the clamp pulls Count down to
                // Count-1. With 3 entries, the value 3 becomes index 2.
                textBox.text = ColorManager.Instance.ReplaceColorTags(LeanLocalization.GetTranslationText("ItemsSpeech" + ((int)Mathf.Clamp(Mathf.Round(Random.Range(0, textToDisplay.Count + 1)), 0, textToDisplay.Count-1)).ToString(), "", null, true).Replace("\\n", "\n"));
            }
        } 
    }
    
    public void OnPointerClick(PointerEventData eventData)
    {
        index++;
        if (textToDisplay.Count > index && isSequence)
        {
            textBox.text = ColorManager.Instance.ReplaceColorTags(LeanLocalization.GetTranslationText("ItemsSpeech" + index.ToString(), "", null, true).Replace("\\n", "\n"));
        }
        else
        {
            // Destroys the topmost ancestor, so the whole balloon hierarchy goes, not just this
            // component.
            Destroy(gameObject.transform.root.gameObject);
        }
    }

    public void TryDisableClickingInItem()
    {
        if (disableClickingInItem)
        {
            // Hides the parent object only when disableClickingInItem is set in the inspector.
            gameObject.transform.parent.gameObject.SetActive(false);
        }
    }
}
