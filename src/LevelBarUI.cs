/*
 * Shows level tokens and a level label. SetLevelPoints hides every token image and then enables
 * those whose index is below quant, so quant 2 shows the first two and quant 0 or less shows none.
 * SetLevelText writes "level/3" and picks the token sprite from ExpTier. Level 3 or higher shows
 * "Max", uses ExpTier[2] and hides the auto-level button.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LevelBarUI : MonoBehaviour
{
    [SerializeField] List<Image> LevelPoints = new();
    [SerializeField] TextMeshProUGUI LevelDisplay;
    public List<Sprite> ExpTier = new();
    public Button AutoLevel;

    public static LevelBarUI Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void SetLevelPoints(int quant)
    {
        foreach (var s in LevelPoints)
        {
            s.gameObject.SetActive(false);
        }

        foreach (var item in LevelPoints)
        {
            // IndexOf returns the first match, so an Image listed twice is judged by its earlier
            // position.
            if (LevelPoints.IndexOf(item) < quant) item.gameObject.SetActive(true);
        }

    }

    public void ShowAutoLevelButton(bool value)
    {
        AutoLevel.gameObject.SetActive(value);
    }

    public void MaxTokens()
    {
        foreach (var item in LevelPoints) item.gameObject.SetActive(true);
    }

    public void SetLevelText(int level)
    {
        LevelDisplay.text = "";
        LevelDisplay.text = $"{level}/3";
        // Level 0 or below matches no case, so the text reads "n/3" and the sprites stay
        // unchanged.
        if (level < 3)
        {
            switch (level)
            {
                case 1:
                    foreach (var item in LevelPoints) item.sprite = ExpTier[0];
                    break;
                case 2:
                    foreach (var item in LevelPoints) item.sprite = ExpTier[1];
                    break;
            }
        }
        else
        {
            LevelDisplay.text = "Max";
            foreach (var item in LevelPoints) item.sprite = ExpTier[2];
            AutoLevel.gameObject.SetActive(false);
        }
    }
}
