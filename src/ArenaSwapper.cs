/*
 * Picks the arena's background and foreground sprites and turns on one zone-specific object, once,
 * in Start. It bases the choice on the current arena number, whether this is the final turn, and
 * the active seasonal event. Start wraps the arena number into the range 0–4. With no seasonal
 * event it fills the renderers straight from the normal or finals lists. For Halloween and Xmas it
 * hands off to UseEventConfig instead. Every list is read through SafeIndex with the same index,
 * so the normal and finals lists are laid out in parallel by zone.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArenaSwapper : MonoBehaviour
{
    #region

	[SerializeField]
	List<Sprite> backgroundsList = new List<Sprite>();

	[SerializeField]
	List<Sprite> backgroundsFinalList = new List<Sprite>();

    [SerializeField]
    List<Sprite> foregroundsList = new List<Sprite>();

    [SerializeField]
    List<Sprite> foregroundsFinalList = new List<Sprite>();

    [SerializeField]
    List<GameObject> zoneSpecificObjects = new List<GameObject>();

    [SerializeField]
    List<GameObject> zoneSpecificFinalObjects = new List<GameObject>();

    [SerializeField]
    SpriteRenderer backgroundRenderer = null;

    [SerializeField]
    SpriteRenderer foregroundRenderer = null;

    [SerializeField]
    List<Sprite> eventForegroundsList = new List<Sprite>();

    [SerializeField]
    List<Sprite> eventBackgroundsList = new List<Sprite>();

    [SerializeField]
    List<GameObject> eventSpecificObjects = new List<GameObject>();

    #endregion

    private void Start()
    {
        // The modulo maps arena numbers past the fifth back onto the first five entries; for
        // example, arena 7 gives index 2.
        int arenaToLoad = DuelServerComs.CurrentArena % 5;
        bool isFinals = DuelProgressManager.IsFinalTurn;
        switch (EventSetter.Instance.Event)
        {
            //Seasonal events
            case EventOptions.Halloween:
            case EventOptions.Xmas:
                UseEventConfig(arenaToLoad, isFinals);
                break;
            default:
                //Base no event
                Sprite backgroundSprite = (isFinals ? backgroundsFinalList : backgroundsList).SafeIndex(arenaToLoad);
                backgroundRenderer.sprite = backgroundSprite;

                // Get the sprite of the specificed index (real zone 1 = index 0)
                Sprite foregroundSprite = (isFinals ? foregroundsFinalList : foregroundsList).SafeIndex(arenaToLoad);
                foregroundRenderer.sprite = foregroundSprite;

                // Activate the zone specific object for the zone specified by the index
                GameObject zoneSpecific = (isFinals ? zoneSpecificFinalObjects : zoneSpecificObjects).SafeIndex(arenaToLoad);
                zoneSpecific.SetActive(true);
                break;
    }
    }

    /// <summary>
    /// Maps the event to a slot in the event lists (Halloween 0, Xmas 1). Halloween then replaces
    /// both sprites with the event's own art. Xmas keeps the zone art and adds the event object on
    /// top of the zone object.
    /// </summary>
    private void UseEventConfig(int currentArena, bool isFinals)
    {
        int eventIndex = 0;
        switch (EventSetter.Instance.Event)
        {
            case EventOptions.Halloween:
                eventIndex = 0;
                break;
            case EventOptions.Xmas:
                eventIndex = 1;
                break;
            default:
                eventIndex = 0;
                break;
        }
        switch (EventSetter.Instance.Event)
        {
            //Halloween Event
            case EventOptions.Halloween:
                foregroundRenderer.sprite = eventForegroundsList.SafeIndex(eventIndex);
                backgroundRenderer.sprite = eventBackgroundsList.SafeIndex(eventIndex);
                // Halloween ignores currentArena and isFinals, so every zone and the finals look
                // the same during that event. The null-conditional skips activation when SafeIndex
                // yields no object.
                eventSpecificObjects.SafeIndex(eventIndex)?.SetActive(true);
                break;
            case EventOptions.Xmas:
                // Get the sprite of the specificed index (real zone 1 = index 0)
                Sprite foregroundSprite = (isFinals ? foregroundsFinalList : foregroundsList).SafeIndex(currentArena);
                foregroundRenderer.sprite = foregroundSprite;
                // Get the sprite of the specificed index (real zone 1 = index 0)
                Sprite backgroundSprite = (isFinals ? backgroundsFinalList : backgroundsList).SafeIndex(currentArena);
                backgroundRenderer.sprite = backgroundSprite;

                // Activate the zone specific object for the zone specified by the index
                eventSpecificObjects.SafeIndex(eventIndex)?.SetActive(true);
                GameObject zoneSpecific = (isFinals ? zoneSpecificFinalObjects : zoneSpecificObjects).SafeIndex(currentArena);
                zoneSpecific.SetActive(true);
                break;
    }
    }
}
