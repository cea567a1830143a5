/*
 * Makes one shop hero unavailable after a purchase: Lock removes its hero data, whitens its
 * synergy icons, disables input through a CanvasGroup and fades its images to half alpha. Start
 * waits until the end of the frame, then locks at once in the "JKJK" game mode inside a classic
 * scene, and otherwise hooks Lock to the OnBuyHero event of every party hero from
 * ShopPartyCellOwner.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FirstShopHeroLocker : MonoBehaviour
{
    [SerializeField] private ShopHero shopHero;
    [SerializeField] private Image heroImage;
    [SerializeField] private Image petImage;
    [SerializeField] private PartyHero[] heroes;

    private IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        if (WickedSaveManager.CurrentGameMode == "JKJK"
            && ClassicTooltips.IsClassicScene(gameObject.scene))
        {
            Lock();
            yield break;
        }

        UpdateFirstShoHeroLocker();
    }

    public void UpdateFirstShoHeroLocker()
    {
        ShopPartyCellOwner shopPartyCellOwner = ShopPartyCellOwner.Instance;
        var heros = shopPartyCellOwner.GetPartyHeroes();
        // Each call adds another handler per hero; repeated Lock calls are harmless because Lock
        // returns once HeroDataL is null.
        foreach (var hero in heros)
        {
            hero.OnBuyHero += _ => Lock();
        }
    }

    private void Lock()
    {

        // The null check makes Lock run its body once, so only one CanvasGroup is added.
        if (shopHero.HeroDataL == null)
        {
            return;
        }
        shopHero.HeroDataL = null;
        
        if (shopHero.rightSinergyIcon)
        {
            shopHero.rightSinergyIcon.color = Color.white;
        }

        if (shopHero.leftSingergyIcon)
        {
            shopHero.leftSingergyIcon.color = Color.white;
        }

        var cg = gameObject.AddComponent<CanvasGroup>();
        if (cg)
        {
            cg.interactable = false;
            cg.blocksRaycasts = false;
        }
        heroImage.color = new Color(1,1,1,0.5f);
        // A fully clear pet image stays hidden rather than being raised to half alpha.
        if (petImage.color != Color.clear)
        {
            petImage.color = new Color(1,1,1,0.5f);
        }

    }

  
}
