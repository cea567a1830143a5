/*
 * Gives each slot a random hero sprite, drawn without repeats from the available heroes. Runs at
 * Start and again each time a save slot loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuHeroesSetup : MonoBehaviour
{
    [SerializeField]
    List<GameObject> slots = new List<GameObject>();
    [SerializeField]
    List<Sprite> heroesTemp = new List<Sprite>();

    private void OnEnable()
    {
        WickedSaveManager.OnSlotLoad += LoadHeroes;
    }

    private void OnDisable()
    {
        WickedSaveManager.OnSlotLoad -= LoadHeroes;
    }

    private void Start()
    {
        LoadHeroes();
    }

    void LoadHeroes()
    {
        SetList();

        foreach (GameObject slot in slots)
        {
            // At least one hero must be available, or indexing the empty list fails. Each slot
            // needs an Image in its children.
            int rand = Random.Range(0, heroesTemp.Count);

            slot.GetComponentInChildren<Image>().sprite = heroesTemp[rand];
            heroesTemp.RemoveAt(rand);
            // Refilling once the pool runs out allows repeats. For example, with 2 heroes and 3
            // slots, the first two slots differ and the third draws from a full pool again.
            if (heroesTemp.Count == 0)
            {
                SetList();
            }
        }
    }

    void SetList()
    {
        heroesTemp = new List<Sprite>();

        foreach (HeroDataRework item in HeroDataManager.GetAvailableHeroes())
        {
            heroesTemp.Add(item.Sprite);
        }
    }
}
