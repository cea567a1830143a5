/*
 * Sets up a starting party and rolls a starting item set, then refreshes the king cell and bag
 * views.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class RandomizeStartingItems : MonoBehaviour
{
    [SerializeField] private ShopBag bag;
    [SerializeField] private PartyHero kingCell;
    
    private IEnumerator Start()
    {
        // Waiting until the end of the first frame lets every other Start in the scene run before
        // the party and bag are reset.
        yield return new WaitForEndOfFrame();
        RandomizeItems();
    }

    public void RandomizeItems()
    {
        PartyData.Instance.SetUp();
        kingCell?.RefreshCell();
        
        BagData.Instance.RollItemSet();
        if(bag != null)
            bag.Refresh();
    }
}
