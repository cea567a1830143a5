/*
 * Scales a TMP text's font size with the font-size slider, and re-applies it whenever a pause
 * toggle option changes while enabled.
 */
using TMPro;
using UnityEngine;

public class TextSizeExtra : MonoBehaviour 
{   
    [SerializeField] private TMP_Text textDisplay;
    /// <summary>
    /// The -1 means the base size has not been captured yet.
    /// </summary>
    private float textSize = -1f;
    private void Start() 
    {
        UpdateFontSize();
    }

    private void OnEnable() 
    {
        PauseGenericToogleOption.OnToggleChange += UpdateFontSize;
    }

    private void OnDisable() 
    {
        PauseGenericToogleOption.OnToggleChange -= UpdateFontSize;
    }

    public void UpdateFontSize() 
    {
        if(!textDisplay)
        {
            return;
        }

        // The base size is captured once, so repeated calls scale from the original size instead
        // of compounding. For example, base 20 with a slider value of 0.5 gives 20 × 1.25 = 25.
        if(textSize == -1)
        {
            textSize = textDisplay.fontSize;
        }

        textDisplay.fontSize = textSize * Mathf.Lerp(1, 1.5f, SliderFontSize.currentValue);
        
    }
}
