/*
 * Shows a hero's crowns: Reset hides every crown image in the inactive color, and Setup shows each
 * image, turning it white when the ZonesManager crown entry at the same index has a positive
 * Quantity.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeroCrownControllerDisplay : MonoBehaviour
{
    [SerializeField]
    public List<Image> crowns = new List<Image>();

    [SerializeField]
    public Color innactive;

    public void Reset()
    {
        foreach (Image crown in crowns)
        {
            crown.color = innactive;
            crown.gameObject.SetActive(false);
        }
    }

    public void Setup(HeroDataRework _hero)
    {
	    try
	    {
		    int crownIndex = 0;
		    foreach (Image crown in crowns)
		    {
			    crown.gameObject.SetActive(true);

			    //Set crowns
			    crown.color = innactive;

			    // If ZonesManager holds fewer entries than there are images, the indexer throws;
			    // the catch logs a warning and leaves the later images untouched.
			    if (ZonesManager.GetHeroCrowns(_hero.ID) != null && ZonesManager.GetHeroCrowns(_hero.ID)[crownIndex].Quantity > 0)
			    {
				    crown.color = Color.white;
			    }
			    crownIndex++;
		    }
	    }
	    catch (System.Exception)
	    {
		    Debug.LogWarning("Crown error");
	    }
    }
}
