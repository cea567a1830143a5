using TMPro;
using UnityEngine;

/// <summary>
/// Combat HUD of the wave in progress: a "2/5" text and the wave counter's nodes.
/// </summary>
public class StageDisplay : MonoBehaviour
{
    [SerializeField] private TMP_Text waveText;
    [SerializeField] private WaveCounter waveCounter;

    /// <summary>
    /// waveIndex is 0-based; the display counts from 1.
    /// </summary>
    public void SetWaveText(int waveIndex, int waveCount, CombatDifficulties difficulty)
    {
        if (waveText)
        {
            waveText.text = $"{waveIndex + 1}/{waveCount}";
        }

        if (waveCounter)
        {
            waveCounter.SetWave(waveIndex + 1, waveCount, difficulty);
        }
    }
}
