/*
 * On each enable, shows the sprite whose list index equals the current difficulty from
 * DifficultyManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SetSpriteBasedOnDifficulty : MonoBehaviour
{
    [SerializeField] private Image image;
    [SerializeField] private List<Sprite> sprites;
    public void OnEnable()
    {
        image.sprite = sprites[DifficultyManager.Instance.GetDifficulty()];
    }
}
