using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Duel frenzy gauge: one lit mark per frenzy level.
/// </summary>
public class FrenzyMeter : MonoBehaviour
{
    [SerializeField] private List<GameObject> marks = new List<GameObject>();
    [SerializeField] private TMP_Text scoreText;

    public void SetScore(int score)
    {
        for (int i = 0; i < marks.Count; i++)
        {
            marks[i].SetActive(i < score);
        }

        if (scoreText) scoreText.text = score.ToString();
    }
}
