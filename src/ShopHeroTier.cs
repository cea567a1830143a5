/*
 * Draws a hero's tier badge and a row of token pips, and plays the level-up and token-gain
 * effects. SetUp rebuilds the pips from scratch on each call; Clear hides both badge and pips.
 */
using UnityEngine;
using UnityEngine.UI;
using Audio;

public class ShopHeroTier : MonoBehaviour {
    [SerializeField] private Sprite[] tierSprites;
    [SerializeField] private Sprite[] tierTokensSprites;

    [SerializeField] private Image tierTokenPrefab;
    [SerializeField] private Image tierImage;
    [SerializeField] private Transform tierTokenParent;
    [SerializeField] private GameObject levelUpFX;
    [SerializeField] private AudioClip levelUpSFX;
    [SerializeField] private AudioClip tokenUpSFX;


    public void SetUp(int level, int maxLevel, int maxPoints, int currentPoints) {
        tierTokenParent.gameObject.SetActive(true);

        // The badge index counts back from the max level: with maxLevel 3, level 3 gives 2 and
        // level 1 gives 0, clamped to the sprite array.
        int tierSpriteIndex = Mathf.Clamp(level + 2 - maxLevel, 0, tierSprites.Length - 1);
        tierImage.sprite = tierSprites[tierSpriteIndex];
        tierImage.color = Color.white;

        foreach (Transform child in tierTokenParent)
            Destroy(child.gameObject);

        // At max level no pips are drawn unless creative mode is on.
        if (level == maxLevel && IsCreativeModeAux.IsCreativeMode == false) return;

        // Filled pips take the tier's token sprite; the rest up to maxPoints keep the prefab's own
        // sprite.
        for (int i = 0; i < currentPoints; i++) {
            var controller = Instantiate(tierTokenPrefab, tierTokenParent);
            controller.sprite = tierTokensSprites[tierSpriteIndex];
            controller.gameObject.SetActive(true);
        }

        for (int i = currentPoints; i < maxPoints; i++) {
            var controller = Instantiate(tierTokenPrefab, tierTokenParent);
            controller.gameObject.SetActive(true);
        }
    }

    public void LevelUp() {
        // The effect object is destroyed two seconds after it is spawned.
        Destroy(Instantiate(levelUpFX, transform), 2f);

        SoundManager.Play(levelUpSFX, AudioVolumes.ShopVolume);
    }

    public void GainTokens() {
        SoundManager.Play(tokenUpSFX, AudioVolumes.ShopVolume);
    }

    public void Clear() {
        tierImage.color = Color.clear;
        foreach (Transform child in tierTokenParent)
            Destroy(child.gameObject);

        tierTokenParent.gameObject.SetActive(false);
    }
}
