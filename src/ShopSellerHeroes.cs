/*
 * Runs the hero side of a shop: it picks which heroes fill the ShopHero cells, moves a bought hero
 * into a target cell, and rerolls the offer. Each offered hero is a new instance parented under
 * ShopData.Instance. heroesRef, taken from ShopData.Instance.LockedHeroes in Awake, tracks the
 * instances still in stock so a saved or locked shop can show them again. FirstShop chooses
 * between the tutorial scripts, the starting-shop pick and the normal fill; the normal fill, also
 * used by RandomSinergy, restores stocked heroes first and then generates the rest or marks them
 * sold. In a starting shop, OrderHeroPool then reorders the cells on screen by tag and synergy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FM.FloatingText;
using Synergies;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Data;

public class ShopSellerHeroes : ShopBaseCellOwner
{
	[SerializeField]
	public List<ShopHero> cells = new List<ShopHero>();

	[SerializeField]
	private ShopBaseCell sellPointRef;

	[SerializeField]
	private ShopHero shopHeroRef;

	[SerializeField]
	private bool startingShop;

	[SerializeField]
	private bool showAllHeroes;

	[SerializeField]
	private GridLayoutGroup grid;

	/// <summary>
	/// Holds the list ShopData.Instance.LockedHeroes returns once Awake runs, so edits here act on
	/// that list object.
	/// </summary>
	private List<HeroDataRework> heroesRef = new List<HeroDataRework>();

	public static ShopSellerHeroes Instance;

	private ShopSellerHeroesOrderSellector shopSellerHeroesOrder;

	public static Action OnBuyHero;

	private void Awake()
	{
		Instance = this;
		heroesRef = ShopData.Instance.LockedHeroes;
		shopSellerHeroesOrder = GetComponent<ShopSellerHeroesOrderSellector>();
	}

	/// <summary>
	/// A target that already holds a hero rejects the drop with an error sound and no change to
	/// gold.
	/// </summary>
	public override void MakeTrade(ShopBaseCell myCell, ShopBaseCell targetCell)
	{
		if ((HeroDataRework)targetCell.ShopData)
		{
			AudioMenuOpener.Play(SoundType.ERROR_03);
			return;
		}
		HeroDataRework hero = (HeroDataRework)myCell.ShopData;
		// Heroes cost 3 gold. Dropping on the sell point credits 1, so 2 is deducted.
		int heroCost = 3;
		int sellPointCredit = 0;
		if (targetCell == sellPointRef)
		{
			sellPointCredit = 1;
		}
		// Example: with 2 gold, a drop on a regular cell needs 3 and fails, while a drop on the
		// sell point needs 2 and succeeds, leaving 0.
		if (ShopData.Instance.Gold < heroCost - sellPointCredit)
		{
			AudioMenuOpener.Play(SoundType.ERROR_03);
			return;
		}
		AudioMenuOpener.Play(SoundType.BUY_1);
		ShopData.Instance.ChangeGold(-(heroCost - sellPointCredit), true);
		targetCell.SetData(hero);
		myCell.SetData(null);
		// Taking the hero out of the stock list keeps a saved or locked shop from offering it
		// again.
		heroesRef.Remove(hero);
		// Synergies are recomputed only when the hero lands in a regular cell, not on the sell
		// point.
		if (targetCell != sellPointRef)
		{
			SynergyManager.Instance.RefreshSynergies();
		}
		WickedSaveManager.Instance.SaveAll();
	}

	public void FirstShop()
	{
		if (WickedSaveManager.CurrentGameMode == "Tutorial")
		{
			TutorialFirstShop();
			return;
		}
		// Duels, or an unlocked second zone, make a starting shop list the whole pool instead of
		// three picks.
		if (DuelProgressManager.IsGameModeDuel || ZonesManager.Instance.ZonesData[1].Status != ZoneStates.Locked)
		{
			showAllHeroes = true;
		}
		if (startingShop)
		{
			StartingShopMethod();
			return;
		}
		int cellIndex = 0;
		// A saved, locked or non-refreshable shop puts the stocked heroes back in cell order;
		// otherwise the old instances are destroyed and the stock emptied before new ones are
		// made.
		if (ShopData.Instance.ShopSave || ShopData.Instance.Locked || !ShopData.Instance.CanRefreshShop)
		{
			for (; cellIndex < heroesRef.Count && cellIndex < cells.Count; cellIndex++)
			{
				cells[cellIndex].SetHero(heroesRef[cellIndex]);
			}
		}
		else
		{
			heroesRef.ForEach(delegate(HeroDataRework x)
			{
				UnityEngine.Object.Destroy(x.gameObject);
			});
			heroesRef.Clear();
		}
		// cellIndex continues from the restore loop. Example: three cells and a saved shop with
		// two stocked heroes fill cells 0 and 1, and cell 2 shows as sold.
		for (; cellIndex < cells.Count; cellIndex++)
		{
			if (!ShopData.Instance.ShopSave && ShopData.Instance.CanRefreshShop)
			{
				HeroDataRework hero = UnityEngine.Object.Instantiate(HeroDataManager.GetRandomPoolHero(), ShopData.Instance.transform);
				hero.SetMaxLoopLevel();
				heroesRef.Add(hero);
				cells[cellIndex].SetHero(hero);
			}
			else
			{
				cells[cellIndex].SetSold();
			}
		}
		OrderHeroPool();
		if (shopSellerHeroesOrder)
		{
			shopSellerHeroesOrder.SetupNavigationV2(cells, grid.constraintCount);
		}
	}

	/// <summary>
	/// Tutorial shops are scripted by map layer: the starting shop, then layers 1, 2 and 3; any
	/// other layer gets random default heroes.
	/// </summary>
	private void TutorialFirstShop()
	{
		if (startingShop)
		{
			TutorialStartingShop();
			return;
		}
		if (MapGlobalInfo.GetCurrentLayer() == 1)
		{
			TutorialSecondShop();
			return;
		}
		if (MapGlobalInfo.GetCurrentLayer() == 2)
		{
			TutorialThirdShop();
			return;
		}
		if (MapGlobalInfo.GetCurrentLayer() == 3)
		{
			TutorialMemeShop();
			return;
		}
		TutorialOtherShop();
	}

	/// <summary>
	/// Builds exactly three cells in one column, then reverses the list; this changes which cell
	/// each ID below lands in, because heroes are assigned by index.
	/// </summary>
	private void TutorialStartingShop()
	{
		if (grid)
		{
			grid.constraintCount = 1;
		}
		for (int i = 0; i < 3; i++)
		{
			ShopHero shopHero = UnityEngine.Object.Instantiate(shopHeroRef, base.transform);
			shopHero.gameObject.SetActive(value: true);
			shopHero.GetComponent<Image>().enabled = true;
			cells.Add(shopHero);
		}
		cells.Reverse();
		shopSellerHeroesOrder.SetupNavigationV2(cells, grid.constraintCount);
		List<string> heroIDs = new List<string> { "berserker", "hoplite", "archer" };
		TutorialInstantiateHeroes(heroIDs);
	}

	/// <summary>
	/// Offers the party's starter again between two copies of a paired hero; berserker is checked
	/// before hoplite, and imp with archer is the fallback.
	/// </summary>
	private void TutorialSecondShop()
	{
		List<string> partyHeroIDs = (from x in PartyData.Instance.GetAllHeroes()
			where x != null
			select x.ID).ToList();
		List<string> heroIDs = new List<string>();
		if (partyHeroIDs.Contains("berserker"))
		{
			heroIDs = new List<string> { "knight", "berserker", "knight" };
		}
		else if (partyHeroIDs.Contains("hoplite"))
		{
			heroIDs = new List<string> { "ranger", "hoplite", "ranger" };
		}
		else
		{
			heroIDs = new List<string> { "imp", "archer", "imp" };
		}
		TutorialInstantiateHeroes(heroIDs);
	}

	private void TutorialThirdShop()
	{
		// Takes the first party hero other than king; with none found, a random default hero is
		// used.
		string copiedHeroID = (from x in PartyData.Instance.GetAllHeroes()
			where x != null && x.ID != "king"
			select x.ID).FirstOrDefault();
		if (string.IsNullOrEmpty(copiedHeroID))
		{
			copiedHeroID = HeroDataManager.GetDefaultHeroes().Random().ID;
		}
		List<string> heroIDs = new List<string>
		{
			copiedHeroID,
			HeroDataManager.GetDefaultHeroes().Random().ID,
			HeroDataManager.GetDefaultHeroes().Random().ID
		};
		TutorialInstantiateHeroes(heroIDs);
	}

	private void TutorialMemeShop()
	{
		List<string> heroIDs = new List<string> { "bard", "bard", "bard" };
		TutorialInstantiateHeroes(heroIDs);
	}

	private void TutorialOtherShop()
	{
		List<HeroDataRework> heroes = new List<HeroDataRework>
		{
			HeroDataManager.GetDefaultHeroes().Random(),
			HeroDataManager.GetDefaultHeroes().Random(),
			HeroDataManager.GetDefaultHeroes().Random()
		};
		TutorialInstantiateHeroes(heroes);
	}

	private void TutorialInstantiateHeroes(List<string> heroIDs)
	{
		List<HeroDataRework> heroes = new List<HeroDataRework>();
		foreach (string heroID in heroIDs)
		{
			heroes.Add(HeroDataManager.Instance.GetHeroByID(heroID));
		}
		TutorialInstantiateHeroes(heroes);
	}

	/// <summary>
	/// Fills cells by index, so cells needs at least as many entries as heroes; tutorial heroes do
	/// not get SetMaxLoopLevel.
	/// </summary>
	private void TutorialInstantiateHeroes(List<HeroDataRework> heroes)
	{
		for (int i = 0; i < heroes.Count; i++)
		{
			HeroDataRework hero = UnityEngine.Object.Instantiate(heroes[i], ShopData.Instance.transform);
			heroesRef.Add(hero);
			cells[i].SetHero(hero);
		}
	}

	/// <summary>
	/// Reshuffles the hero pool through HeroDataManager.RandomizeHeroPool, then repeats the
	/// non-tutorial part of FirstShop; unlike FirstShop, it calls SetupNavigationV2 without
	/// checking for the order component.
	/// </summary>
	public void RandomSinergy()
	{
		HeroDataManager.RandomizeHeroPool(true, true);
		if (DuelProgressManager.IsGameModeDuel || ZonesManager.Instance.ZonesData[1].Status != ZoneStates.Locked)
		{
			showAllHeroes = true;
		}
		if (startingShop)
		{
			StartingShopMethod();
			return;
		}
		int cellIndex = 0;
		if (ShopData.Instance.ShopSave || ShopData.Instance.Locked || !ShopData.Instance.CanRefreshShop)
		{
			for (; cellIndex < heroesRef.Count && cellIndex < cells.Count; cellIndex++)
			{
				cells[cellIndex].SetHero(heroesRef[cellIndex]);
			}
		}
		else
		{
			heroesRef.ForEach(delegate(HeroDataRework x)
			{
				UnityEngine.Object.Destroy(x.gameObject);
			});
			heroesRef.Clear();
		}
		for (; cellIndex < cells.Count; cellIndex++)
		{
			if (!ShopData.Instance.ShopSave && ShopData.Instance.CanRefreshShop)
			{
				HeroDataRework hero = UnityEngine.Object.Instantiate(HeroDataManager.GetRandomPoolHero(), ShopData.Instance.transform);
				hero.SetMaxLoopLevel();
				heroesRef.Add(hero);
				cells[cellIndex].SetHero(hero);
			}
			else
			{
				cells[cellIndex].SetSold();
			}
		}
		OrderHeroPool();
		shopSellerHeroesOrder.SetupNavigationV2(cells, grid.constraintCount);
	}

	private void StartingShopMethod()
	{
		List<HeroDataRework> heroPool = HeroDataManager.GetHeroPool();
		// Show-all mode replaces every existing cell with one new cell per pool hero, so the cell
		// count follows the pool size.
		if (showAllHeroes)
		{
			foreach (ShopHero cell in cells)
			{
				UnityEngine.Object.Destroy(cell.gameObject);
			}
			cells.Clear();
			ShopData.Instance.ClearData(true);
			for (int i = 0; i < heroPool.Count; i++)
			{
				HeroDataRework hero = UnityEngine.Object.Instantiate(heroPool[i], ShopData.Instance.transform);
				heroesRef.Add(hero);
				ShopHero shopHero = UnityEngine.Object.Instantiate(shopHeroRef, base.transform);
				shopHero.gameObject.SetActive(value: true);
				cells.Add(shopHero);
				cells[i].SetHero(hero);
			}
			List<ShopHero> heroes = OrderHeroPool();
			if (base.gameObject.activeSelf && shopSellerHeroesOrder)
			{
				ConnectStartingShopNavigation(heroes);
			}
			return;
		}
		List<int> poolIndexes = new List<int>();
		int count = heroPool.Count;
		if (grid)
		{
			grid.constraintCount = 1;
		}
		// Draws three pool indexes, rejecting repeats. Once triesLeft drops below zero, repeats
		// are accepted, so the loop ends even for a pool of one or two heroes; with two heroes,
		// the 101st draw at the latest adds a repeat.
		int triesLeft = 100;
		while (poolIndexes.Count < 3)
		{
			triesLeft--;
			int poolIndex = UnityEngine.Random.Range(0, count);
			if (!poolIndexes.Contains(poolIndex) || triesLeft < 0)
			{
				poolIndexes.Add(poolIndex);
			}
		}
		for (int j = 0; j < poolIndexes.Count; j++)
		{
			HeroDataRework hero = UnityEngine.Object.Instantiate(heroPool[poolIndexes[j]], ShopData.Instance.transform);
			heroesRef.Add(hero);
			ShopHero shopHero = UnityEngine.Object.Instantiate(shopHeroRef, base.transform);
			shopHero.gameObject.SetActive(value: true);
			cells.Add(shopHero);
			cells[j].GetComponent<Image>().enabled = true;
			cells[j].SetHero(hero);
		}
		ConnectStartingShopNavigation(OrderHeroPool());
	}

	private void ConnectStartingShopNavigation(List<ShopHero> heroes)
	{
		if (ClassicTooltips.IsClassicScene(base.gameObject.scene))
		{
			shopSellerHeroesOrder.ConnectHeroSelectables(heroes, grid.constraintCount);
		}
		else
		{
			shopSellerHeroesOrder.SetupNavigationV2(heroes, grid.constraintCount);
		}
	}

	/// <summary>
	/// Each cell gets a new random pool hero at max loop level, added to the stock; the tutorial
	/// instead draws three random default heroes.
	/// </summary>
	public void Reroll()
	{
		if (WickedSaveManager.CurrentGameMode == "Tutorial")
		{
			TutorialOtherShop();
			return;
		}
		for (int i = 0; i < cells.Count; i++)
		{
			HeroDataRework hero = UnityEngine.Object.Instantiate(HeroDataManager.GetRandomPoolHero(), ShopData.Instance.transform);
			hero.SetMaxLoopLevel();
			heroesRef.Add(hero);
			cells[i].SetHero(hero);
		}
	}

	/// <summary>
	/// Like Reroll, but each hero is advanced four more levels after SetMaxLoopLevel, and there is
	/// no tutorial branch.
	/// </summary>
	public void GoldenReroll()
	{
		for (int i = 0; i < cells.Count; i++)
		{
			HeroDataRework hero = UnityEngine.Object.Instantiate(HeroDataManager.GetRandomPoolHero(), ShopData.Instance.transform);
			hero.SetMaxLoopLevel();
			hero.AvanceNextLevel();
			hero.AvanceNextLevel();
			hero.AvanceNextLevel();
			hero.AvanceNextLevel();
			heroesRef.Add(hero);
			cells[i].SetHero(hero);
		}
	}

	public List<ShopHero> OrderHeroPool()
	{
		// Only starting shops are reordered; other shops get an empty list and keep their sibling
		// order.
		if (!startingShop)
		{
			return new List<ShopHero>();
		}
		// OrderBy on a bool puts false before true, so heroes without hothands come first in the
		// list, and each later key only breaks ties. The last two keys read HeroSynergies[1], so
		// each hero here needs at least two synergies.
		List<ShopHero> orderedHeroes = cells
			.OrderBy((ShopHero _hero) => _hero.HeroDataL.GetComponent<EntityController>().Tags.Contains("hothands"))
			.ThenBy((ShopHero _hero) => _hero.HeroDataL.GetComponent<EntityController>().Tags.Contains("strategist"))
			.ThenBy((ShopHero _hero) => _hero.HeroDataL.GetComponent<EntityController>().Tags.Contains("protagonist"))
			.ThenBy((ShopHero _hero) => _hero.HeroDataL.GetComponent<EntityController>().Tags.Contains("heavenly"))
			.ThenBy((ShopHero _hero) => _hero.HeroDataL.GetComponent<EntityController>().Tags.Contains("shadybusiness"))
			.ThenBy((ShopHero _hero) => _hero.HeroDataL.GetComponent<EntityController>().Tags.Contains("frenzy"))
			.ThenBy((ShopHero _hero) => _hero.HeroDataL.GetComponent<EntityController>().Tags.Contains("woodlander"))
			.ThenBy((ShopHero _hero) => _hero.HeroDataL.GetComponent<EntityController>().Tags.Contains("cold"))
			.ThenBy((ShopHero _hero) => _hero.HeroDataL.GetComponent<EntityController>().Tags.Contains("deep"))
			.ThenBy((ShopHero _hero) => _hero.HeroDataL.GetComponent<EntityController>().Tags.Contains("yokai"))
			.ThenBy((ShopHero _hero) => _hero.HeroDataL.GetComponent<EntityController>().Tags.Contains("mythic"))
			.ThenBy((ShopHero _hero) => _hero.HeroDataL.HeroSynergies[1].Name.ToLower().Replace(" ", "")
				.StartsWith("tough"))
			.ThenBy((ShopHero _hero) => _hero.HeroDataL.HeroSynergies[1].Name.ToLower().Replace(" ", "")
				.StartsWith("rusher"))
			.ToList();
		// Each hero moves to first sibling, so the last in the list ends up first on screen and
		// the tagged heroes appear at the top.
		foreach (ShopHero shopHero in orderedHeroes)
		{
			shopHero.gameObject.transform.SetAsFirstSibling();
		}
		return orderedHeroes;
	}
}
