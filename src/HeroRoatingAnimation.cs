/*
 * Sets the hero image to a random pool hero's sprite when no override sprites are set, to the bard
 * sprite during April Fools, and otherwise to a random override. HideAnim makes the image fully
 * transparent.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
public class HeroRoatingAnimation : MonoBehaviour
{
    [SerializeField] Image hero;
    [SerializeField] Sprite bardSprite;
    [SerializeField] List<Sprite> overrideSprites = new List<Sprite>();
    public void PickRandomHeroArt()
    {
        hero.sprite = overrideSprites.IsEmpty() ? HeroDataManager.GetRandomPoolHero().Sprite
            : EventSetter.Instance.Event == EventOptions.AprilFools ? bardSprite
            : overrideSprites.Random();
    }
    public void HideAnim()
    {
        hero.color = Color.clear;
    }
}
