/*
 * Fills the pause menu's hero slots from the party on start and on every enable. Each party hero
 * gets the slot at its party index with its portrait and item frames, and slot 4 always shows the
 * king's body sprite. Without a king the whole panel hides itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PauseMenuHeroPanel : MonoBehaviour
{
    [SerializeField] public List<GameObject> heroList = new List<GameObject>();

    private void Start()
    {
        UpdateHeroes();
    }

    private void OnEnable()
    {
        UpdateHeroes();
    }

    private void UpdateHeroes()
    {
        var king = KingController.Instance;
        if (!king)
        {
            gameObject.SetActive(false);
            return;
        }

        // All slots are hidden first so slots of heroes no longer in the party don't stay visible.
        foreach (var hero in heroList)
        {
            hero.gameObject.SetActive(false);
        }
        
        // i counts party positions, empty ones included, so a hero always lands in the slot
        // matching its party index.
        int i = 0;
        foreach (var hero in PartyData.Instance.HeroesRework)
        {
            if (hero)
            {
                heroList[i].gameObject.SetActive(true);
                var scripts = heroList[i].gameObject.GetComponentsInChildren<EndCombatHudHeroItem>();

                for (int j = 0; j < hero.GetItems().Count; j++)
                {
                    // Below level 2 only the first item slot is filled. For a level 1 hero with
                    // three items, slot 0 shows its item and slots 1 and 2 get the base border and
                    // default look.
                    if(hero.Level < 2 && j > 0)
                    {
                        scripts[j].SetItemBg(ItemManager.Instance.rarityBorders[0]);
                        scripts[j].SetItemDefault();
                        continue;
                    }
                
                    ItemData item = hero.GetItemInIndex(j);

                    if (item != null)
                    {
                        scripts[j].SetItemBg(ItemManager.Instance.RarityStringToSpriteBorder(item.GetRarity()));
                        scripts[j].SwapItemImage(item.Sprite);
                        scripts[j].SetItemData(item);
                    }
                    else
                    {
                        // An empty item slot gets the base border and the empty-slot look.
                        scripts[j].SetItemBg(ItemManager.Instance.rarityBorders[0]);
                        scripts[j].SetItemNoone();
                    }
                }
                
                heroList[i].GetComponentInChildren<Image>().sprite = hero.GetSprite(i, hero.Level);
            }

            ++i;
        }
        // Slot 4 is the king's, filled after the party loop whatever the party size.
        heroList[4].gameObject.SetActive(true);
        heroList[4].GetComponentInChildren<Image>().sprite = king.gameObject.GetComponent<GraphicsContainer>().BodySpriteRenderer.sprite;
    }
}
