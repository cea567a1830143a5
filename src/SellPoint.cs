/*
 * Drop target where dragged slots or shop heroes are sold, with a hover tooltip describing what
 * the sale gives. Successful drops play a chomping scale animation that cannot overlap itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class SellPoint : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] UI.ShopWindow shop;

    BounceOnHover bounce;
    bool nomin;

    public void OnDrop(PointerEventData eventData)
    {
        SlotContainer slot = eventData.pointerDrag.GetComponent<SlotContainer>();
        if (slot)
        {
            // Slot sales are handed to the shop without checking for a result, so the animation
            // always plays for them.
            shop.Sell(slot);
            Omnomnom();
            return;
        }

        HeroDisplay hero = eventData.pointerDrag.GetComponent<HeroDisplay>();
        if (!hero) return;

        // A shop hero is sold only when DirectSell returns true; otherwise the error sound plays.
        // A drop that is neither a slot nor a hero does nothing.
        if (shop.DirectSell(hero))
        {
            Omnomnom();
            return;
        }

        AudioMenuOpener.Play(Data.SoundType.Error);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {

        if (!eventData.pointerDrag)
        {
            TooltipManager.Instance.SetUp("The Maw", "Drag heroes here to sell them.",
                "Selling a hero grants you 1 gold\nand the hero's synergies as tokens.\n\nYou can sell heroes directly from\nthe shop.", "Omnomnom!");
            return;
        }

        IHeroHolder holder = eventData.pointerDrag.GetComponent<IHeroHolder>();
        if (holder == null)
        {
            TooltipManager.Instance.SetUp(new ColoredText("X", Color.red), "Can't sell that");
            AudioMenuOpener.Play(Data.SoundType.Error);
            return;
        }

        // Heroes dragged from the shop are the ones that cost gold. Example: a non-shop hero with
        // two synergies lists 1x gold, then one token line for each synergy.
        bool fromShop = holder is HeroDisplay;
        Heroes.Hero hero = holder.GetHero();

        string line1 = fromShop ? $"Costs {new ColoredText("2 gold", Color.yellow)}" : $"Get rid of the hero!"; //Title (center content)
        string line2 = "You will get:"; //Body left
        string line3 = fromShop ? "" : $"1x {new ColoredText("gold", Color.yellow)}\n";
        foreach (SynergyData s in hero.HeroSynergies)
        {
            line3 += $"1x {new ColoredText(s.Name, s.Color)} token\n";
        }

        AudioMenuOpener.Play(Data.SoundType.HeroSlotGiven);
        TooltipManager.Instance.SetUp(line1, line2, line3);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TooltipManager.Instance.End();
    }

    private void Awake()
    {
        bounce = GetComponent<BounceOnHover>();
    }

    void Omnomnom()
    {
        AudioMenuOpener.Play(Data.SoundType.Grab);
        // The grab sound plays on every drop, but the animation does not restart while it is
        // already running.
        if (nomin) return;
        AudioMenuOpener.Play(Data.SoundType.Devour);
        nomin = true;
        bounce.enabled = false;
        // Hover bounce is turned off and existing tweens killed so they do not fight the scale
        // sequence.
        transform.DOKill();
        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOScale(1.2f, 0.1f))
            .Append(transform.DOScale(0.8f, 0.1f));
        // Three plays of 0.1 + 0.1 seconds last about 0.6 seconds, after which bounce is restored
        // and new drops can animate again.
        seq.SetLoops(3)
            .OnComplete(() =>
            {
                bounce.enabled = true;
                nomin = false;
            })
            .Play();
    }
}
