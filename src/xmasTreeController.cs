/*
 * Runs a Christmas-tree shop tab. The player drops decoration items on the tree to earn points by
 * rarity, and the tree art grows as points rise. Where the layer check holds, the next button is
 * rewired so that clicking it sleeps, turning the points into one gift per image slot; each gift
 * goes into its slot and into BagData's XmasItems. Points and the slept flag live in the static
 * XmasPermanence and are reset on layer 1. The static Instance serves QuickAction. Drops, the
 * hotkey check and the drag tooltip all test IsDecoration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Lean.Localization;

public class xmasTreeController : MonoBehaviour, IDropHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler, IHotkeyObject, ITooltipHaver
{
	public Selectable Selectable { get; set; }

	private void Awake()
	{
		// QuickAction relies on this Instance. The last tree to wake replaces any earlier one.
		xmasTreeController.Instance = this;
		this.Selectable = this.treeSelectable;
	}

	private void Start()
	{
		// The tree is off when the XmasEvent modifier is off or the mode is Duel, and its shop tab
		// is hidden to match.
		bool treeDisabled = !DifficultyManager.GetModifierStatus(DifficultyModifierOptions.XmasEvent) || WickedSaveManager.CurrentGameMode == "Duel";
		ShopMenuTabSwapper.SetEnabledIfTabs(ShopMenuTabSwapper.ShopMenuTabSwapperType.Nanatal, !treeDisabled);
		if (!treeDisabled)
		{
			if (this.treeDescription)
			{
				// This shows the layers left, for example 12 - 3 - 1 = 8 on layer 3, followed by
				// the localized text.
				this.treeDescription.text = (12 - MapGlobalInfo.actualLayer - 1).ToString() + LeanLocalization.GetTranslationText("XmasTree_Default", "", null, true);
			}
			// Once the slot list is non-empty, this block uses slots 0-2 and reads XmasItems 0-2,
			// so both lists need at least three entries.
			if (!this.itemSlot.IsEmpty<PartyItem>())
			{
				if (!BagData.Instance.XmasItems.IsEmpty<ItemData>())
				{
					this.itemSlot[0].SetItem(BagData.Instance.XmasItems[0], false);
					this.itemSlot[1].SetItem(BagData.Instance.XmasItems[1], false);
					this.itemSlot[2].SetItem(BagData.Instance.XmasItems[2], false);
				}
				// Selling a slot sets its XmasItems entry to null, so the stored list keeps
				// matching the visible slots.
				this.itemSlot[0].OnSetSold += this.AuxSell0;
				this.itemSlot[1].OnSetSold += this.AuxSell1;
				this.itemSlot[2].OnSetSold += this.AuxSell2;
				if (MapGlobalInfo.IsLayerLast(1))
				{
					if (DifficultyManager.GetModifierStatus(DifficultyModifierOptions.XmasEvent))
					{
						// If the player has already slept, the button's normal listeners are
						// restored instead of the sleep ones.
						if (XmasPermanence.HasSlept)
						{
							this.RemoveSleepFunc();
						}
						else
						{
							// The listeners set in the inspector are switched Off and replaced by
							// sleepActions plus SleepToGetGifts, so the next click sleeps instead
							// of continuing.
							int persistentEventCount = this.nextButton.onClick.GetPersistentEventCount();
							for (int i = 0; i < persistentEventCount; i++)
							{
								this.nextButton.onClick.SetPersistentListenerState(i, UnityEventCallState.Off);
							}
							foreach (UnityAction sleepAction in this.sleepActions)
							{
								this.nextButton.onClick.AddListener(sleepAction);
							}
							this.sleepVisualBtn.gameObject.SetActive(true);
							this.continueBtnText.gameObject.SetActive(false);
							this.nextButton.onClick.AddListener(new UnityAction(this.SleepToGetGifts));
						}
					}
				}
			}
		}
	}

	private void RemoveSleepFunc()
	{
		// Setting persistent listeners back to RuntimeOnly reverses the Off state that Start
		// applied.
		int persistentEventCount = this.nextButton.onClick.GetPersistentEventCount();
		for (int i = 0; i < persistentEventCount; i++)
		{
			this.nextButton.onClick.SetPersistentListenerState(i, UnityEventCallState.RuntimeOnly);
		}
		// A new delegate to the same instance method compares equal, so this still removes the one
		// added in Start.
		this.nextButton.onClick.RemoveListener(new UnityAction(this.SleepToGetGifts));
		this.sleepVisualBtn.gameObject.SetActive(false);
		this.continueBtnText.gameObject.SetActive(true);
	}

	private void AuxSell0()
	{
		BagData.Instance.XmasItems[0] = null;
	}

	private void AuxSell1()
	{
		BagData.Instance.XmasItems[1] = null;
	}

	private void AuxSell2()
	{
		BagData.Instance.XmasItems[2] = null;
	}

	public void OnDrop(PointerEventData eventData)
	{
		this.FilterInteraction(eventData.pointerDrag);
	}

	public bool FilterInteraction(GameObject gameObject)
	{
		return gameObject && this.ReceiveDecoration(gameObject.GetComponent<PartyItem>());
	}

	public bool ReceiveDecoration(PartyItem incomingDecoration)
	{
		bool received;
		// Null items, items without data and non-decorations are refused and return false.
		if (!incomingDecoration || !incomingDecoration.ItemDataL || !incomingDecoration.ItemDataL.IsDecoration)
		{
			received = false;
		}
		else
		{
			// Points by rarity are common 1, rare 2, epic 3, legendary 4 and unique 5. Any other
			// rarity adds nothing but is still accepted below.
			string rarity = incomingDecoration.ItemDataL.Rarity;
			if (!(rarity == "common"))
			{
				if (!(rarity == "rare"))
				{
					if (!(rarity == "epic"))
					{
						if (!(rarity == "legendary"))
						{
							if (rarity == "unique")
							{
								XmasPermanence.ActualPoints += 5;
							}
						}
						else
						{
							XmasPermanence.ActualPoints += 4;
						}
					}
					else
					{
						XmasPermanence.ActualPoints += 3;
					}
				}
				else
				{
					XmasPermanence.ActualPoints += 2;
				}
			}
			else
			{
				XmasPermanence.ActualPoints++;
			}
			AudioMenuOpener.PlayDirect(this.audioDecoration);
			ParticleSystem.MainModule decorationParticles = Object.Instantiate<ParticleSystem>(this.particleEffect, this.pivot.transform.position, Quaternion.identity, base.transform).main;
			decorationParticles.startColor = ItemManager.Instance.RarityStringToColor(incomingDecoration.ItemDataL.Rarity);
			// The decoration is marked sold and the art is refreshed before the item is released
			// through OnPointerUp(null).
			incomingDecoration.SetSold(false);
			this.UpdateTreeArt();
			incomingDecoration.OnPointerUp(null);
			received = true;
		}
		return received;
	}

	private void UpdateTreeArt()
	{
		// Index = floor(min(maxPoints, points) / maxPoints * (count - 4)). With 10 sprites and
		// maxPoints 30, 15 points gives floor(0.5 * 6) = 3, and 30 or more caps at 6. The last
		// sprite is set only after sleeping.
		this.treeImage.sprite = this.treeArtProgress[(int)Mathf.Floor((float)Mathf.Min(this.maxPoints, XmasPermanence.ActualPoints) / (float)this.maxPoints * (float)(this.treeArtProgress.Count - 4))];
	}

	private void OnEnable()
	{
		if (this.treeDescription)
		{
			this.treeDescription.text = (12 - MapGlobalInfo.actualLayer - 1).ToString() + LeanLocalization.GetTranslationText("XmasTree_Default", "", null, true);
		}
		// Opening the tree on layer 1 starts a fresh event by clearing the points and the slept
		// flag.
		if (MapGlobalInfo.GetCurrentLayer() == 1)
		{
			XmasPermanence.ActualPoints = 0;
			XmasPermanence.HasSlept = false;
		}
		// Each enable blanks the image cells. Start is where the slots are refilled from
		// XmasItems.
		foreach (ShopItemCellImage shopItemCellImage in this.itemImage)
		{
			shopItemCellImage.EmptyVisualSlot();
		}
		this.UpdateTreeArt();
	}

	public void SleepToGetGifts()
	{
		// This guard stops a second sleep, and RemoveSleepFunc also takes this method off the
		// button.
		if (!XmasPermanence.HasSlept)
		{
			if (this.openXmasTree)
			{
				this.openXmasTree.onClick.Invoke();
			}
			this.RemoveSleepFunc();
			LevelLoader.Instance.BlinkCurtains(1f);
			base.StartCoroutine(this.SleepToGetGiftsAux());
		}
	}

	private IEnumerator SleepToGetGiftsAux()
	{
		// The flag is set before the first wait, so a repeated click cannot start a second run.
		XmasPermanence.HasSlept = true;
		yield return new WaitForSeconds(0.5f);
		AudioMenuOpener.PlayDirect(this.audioSleep2);
		// The next button becomes interactable after 5 s, whichever branch below runs.
		base.StartCoroutine(this.EnableNext());
		// With zero points, every image slot gets its own copy of coal, which is written to the
		// image, the slot and XmasItems.
		if (XmasPermanence.ActualPoints == 0)
		{
			for (int i = 0; i < this.itemImage.Count; i++)
			{
				ItemData coal = Object.Instantiate<ItemData>(this.itemCoalRef, BagData.Instance.ItemHolder);
				this.itemImage[i].SetItem(coal);
				this.itemSlot[i].SetItem(coal, false);
				BagData.Instance.XmasItems[i] = coal;
			}
			yield return new WaitForSeconds(1f);
			AudioMenuOpener.PlayDirect(this.audioCoal);
			yield break;
		}
		AudioMenuOpener.PlayDirect(this.audioSleep);
		if (XmasPermanence.ActualPoints >= this.maxPoints)
		{
			QuestManager.OnGeneric?.Invoke(new QuestGenericPayload
			{
				EventID = "maxXmas"
			});
		}
		for (int i = 0; i < this.itemImage.Count; i++)
		{
			// Each slot takes up to 10 points, and the tier is floor(points / 3). With 25 points,
			// slots 0 and 1 take 10 each (tier 3, duel present) and slot 2 takes 5 (tier 1, rare).
			// A slot left with 0 points gets a common item.
			int slotPoints = Mathf.Min(XmasPermanence.ActualPoints, 10);
			XmasPermanence.ActualPoints -= slotPoints;
			ItemData giftTemplate;
			switch (Mathf.FloorToInt(slotPoints / 3f))
			{
			case 0:
				giftTemplate = ItemManager.Instance.GetRandomOfTier("common");
				break;
			case 1:
				giftTemplate = ItemManager.Instance.GetRandomOfTier("rare");
				break;
			case 2:
				giftTemplate = this.itemLootboxRef;
				break;
			case 3:
				giftTemplate = this.itemDuelPresentRef;
				break;
			default:
				giftTemplate = this.itemDuelPresentRef;
				break;
			}
			ItemData gift = Object.Instantiate<ItemData>(giftTemplate, BagData.Instance.ItemHolder);
			AttributeController giftAttributes = gift.GetComponent<AttributeController>();
			if (giftAttributes)
			{
				// Gifts that have an AttributeController get 5 added to their tier attribute.
				giftAttributes.AddAttributeValue("tier", 5f);
			}
			this.itemImage[i].SetItem(gift);
			this.itemSlot[i].SetItem(gift, false);
			BagData.Instance.XmasItems[i] = gift;
			ParticleSystem.MainModule giftParticles = Object.Instantiate<ParticleSystem>(this.particleEffect, this.itemImage[i].transform.position, Quaternion.identity, this.itemImage[i].transform).main;
			// The particle colour is read back from the slot's item rarity, not from the template.
			giftParticles.startColor = ItemManager.Instance.RarityStringToColor(this.itemSlot[i].ItemDataL.Rarity);
		}
		// Points left after the slots are dropped. For example, 35 points over three slots uses 30
		// and clears the other 5.
		this.treeImage.sprite = this.treeArtProgress[this.treeArtProgress.Count - 1];
		XmasPermanence.ActualPoints = 0;
		AudioMenuOpener.PlayDirect(this.audioHohoho);
		yield return new WaitForSeconds(0.5f);
		ParticleSystem.MainModule treeParticles = Object.Instantiate<ParticleSystem>(this.particleEffect, this.pivot.transform.position, Quaternion.identity, base.transform).main;
		treeParticles.startColor = ItemManager.Instance.RarityStringToColor("legendary");
		yield break;
	}

	private IEnumerator EnableNext()
	{
		yield return new WaitForSeconds(5f);
		this.nextButton.interactable = true;
		yield break;
	}

	private void DebugPoints5()
	{
		print("+5 points");
		XmasPermanence.ActualPoints += 5;
		this.UpdateTreeArt();
	}

	private void DebugPoints10()
	{
		print("+10 points");
		XmasPermanence.ActualPoints += 10;
		this.UpdateTreeArt();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		AudioMenuOpener.PlayDirect(this.audioHover);
		if (ClassicTooltips.Enabled)
		{
			// With no drag, this shows the general tree text. Dragging a PartyItem gives a
			// decoration or not-decoration hint. Dragging shop items, heroes or tokens shows the
			// not-decoration hint, and other drags show nothing.
			if (!eventData.pointerDrag)
			{
				this.ShowTreeTooltip();
			}
			else
			{
				PartyItem partyItem;
				if (eventData.pointerDrag.TryGetComponent<PartyItem>(out partyItem))
				{
					this.ShowTreeTooltip((partyItem.ItemDataL && partyItem.ItemDataL.IsDecoration) ? "XmasTree_Drag_Decor" : "XmasTree_Drag_NotDecor");
				}
				else
				{
					if (eventData.pointerDrag.GetComponent<ShopItem>() || eventData.pointerDrag.GetComponent<PartyHero>() || eventData.pointerDrag.GetComponent<ShopHero>() || eventData.pointerDrag.GetComponent<ShopTokenDisplay>())
					{
						this.ShowTreeTooltip("XmasTree_Drag_NotDecor");
					}
				}
			}
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		TooltipManager.Instance?.End();
	}

	public bool HotkeyCanReceive(GameObject selectedObject)
	{
		PartyItem partyItem = selectedObject.GetComponent<PartyItem>();
		// The hotkey is offered only for decorations, the same test ReceiveDecoration applies.
		return partyItem && partyItem.ItemDataL && partyItem.ItemDataL.IsDecoration;
	}

	public void ShowTooltip()
	{
		TooltipManager.SetControllerPosition(base.transform.position);
		this.ShowTreeTooltip();
	}

	private void ShowTreeTooltip()
	{
		// Until layer 11 this shows the layers left, for example 1 on layer 10. From layer 11 on
		// it shows the sleep or end text, depending on HasSlept.
		if (12 - MapGlobalInfo.actualLayer > 1)
		{
			TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("XmasTree", "", null, true), (12 - MapGlobalInfo.actualLayer - 1).ToString() + LeanLocalization.GetTranslationText("XmasTree_Default", "", null, true), "", "", 0f);
		}
		else
		{
			this.ShowTreeTooltip(XmasPermanence.HasSlept ? "XmasTree_EndXmas" : "XmasTree_SleepToGet");
		}
	}

	private void ShowTreeTooltip(string textKey)
	{
		TooltipManager.Instance?.SetUp(LeanLocalization.GetTranslationText("XmasTree", "", null, true), LeanLocalization.GetTranslationText(textKey, "", null, true), "", "", 0f);
	}

	public void HideTooltip()
	{
		TooltipManager.Instance?.End();
	}

	public InputAction GetHotkeyAction()
	{
		return InputManager.PlayerControls.ShopActions.Cancel;
	}

	public static bool QuickAction(PartyItem incomingDecoration)
	{
		bool sentToTree;
		// When the tree tab is open, or there are no tabs, the item is offered to the tree and
		// true is returned even if the tree refuses it. Otherwise the tab is switched and false is
		// returned.
		if (ShopMenuTabSwapper.IsOpenOrNoTabs(ShopMenuTabSwapper.ShopMenuTabSwapperType.Nanatal))
		{
			xmasTreeController.Instance.ReceiveDecoration(incomingDecoration);
			sentToTree = true;
		}
		else
		{
			ShopMenuTabSwapper.SwapIfTabs(ShopMenuTabSwapper.ShopMenuTabSwapperType.Nanatal);
			sentToTree = false;
		}
		return sentToTree;
	}

	[SerializeField]
	private Button nextButton;

	[SerializeField]
	private ParticleSystem particleEffect;

	[SerializeField]
	private List<ShopItemCellImage> itemImage = new List<ShopItemCellImage>();

	[SerializeField]
	private List<PartyItem> itemSlot = new List<PartyItem>();

	[SerializeField]
	private Transform pivot;

	[SerializeField]
	private List<Sprite> treeArtProgress = new List<Sprite>();

	/// <summary>
	/// maxPoints caps the art progress and, when reached at sleep time, raises the maxXmas quest
	/// event.
	/// </summary>
	[SerializeField]
	private int maxPoints = 30;

	[SerializeField]
	private AudioClip audioHover;

	[SerializeField]
	private AudioClip audioDecoration;

	[SerializeField]
	private AudioClip audioSleep;

	[SerializeField]
	private AudioClip audioSleep2;

	[SerializeField]
	private AudioClip audioHohoho;

	[SerializeField]
	private AudioClip audioCoal;

	[SerializeField]
	private ItemData itemCoalRef;

	[SerializeField]
	private ItemData itemLootboxRef;

	[SerializeField]
	private ItemData itemDuelPresentRef;

	/// <summary>
	/// These are added to the next button alongside SleepToGetGifts while sleeping is still
	/// pending.
	/// </summary>
	[SerializeField]
	private List<UnityAction> sleepActions = new List<UnityAction>();

	[SerializeField]
	private GameObject sleepVisualBtn;

	[SerializeField]
	private GameObject continueBtnText;

	[SerializeField]
	private Button openXmasTree;

	[SerializeField]
	private TMP_Text treeDescription;

	[SerializeField]
	private Image treeImage;

	[SerializeField]
	private Selectable treeSelectable;

	public static xmasTreeController Instance;
}
