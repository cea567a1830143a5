/*
 * Shows the price tag of one shop cell and follows its OnCellChanged event: an item shows its
 * Cost, a hero a fixed 3, an empty cell a localized "Sold!". The colour compares the cost with
 * ShopData.Instance.Gold, using gold_difference as a margin.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;

public class ShopSellerCost : MonoBehaviour
{
	[SerializeField]
	private ShopBaseCell cell;

	[SerializeField]
	private TMP_Text costText;

	private int gold_difference;

	private int cost;

	private bool sold;

	public bool IsLocked;

	private void Awake()
	{
		if (cell)
		{
			cell.OnCellChanged += ChangeText;
		}
	}

	public void ChangeText(ShopBaseCell changedCell)
	{
		if (cell != null)
		{
			if (cell.ShopData is ItemData itemData)
			{
				SetCost(itemData.Cost);
				return;
			}
		}
		if ((cell != null) && cell.ShopData is HeroDataRework)
		{
			SetCost(3);
			return;
		}
		SetSold();
	}

	public void HardSetTagBasedOnActualValue(int gold = -1)
	{
		if (!sold)
		{
			Refresh();
		}
	}

	public void SetCost(int _value)
	{
		cost = _value;
		sold = false;
		Refresh();
	}

	public void SetDiff(int _value)
	{
		gold_difference = _value;
	}

	public void SetSold()
	{
		sold = true;
		costText.text = LeanLocalization.GetTranslationText("Sold!", "", null, true);
	}

	/// <summary>
	/// Example with cost 3 and gold_difference 1: gold 1 is red, gold 2 orange, gold 3 or more
	/// plain. Without ShopData, gold counts as int.MaxValue, so the tag is plain.
	/// </summary>
	private void Refresh()
	{
		int gold = (ShopData.Instance ? ShopData.Instance.Gold : int.MaxValue);
		if (gold < cost - gold_difference)
		{
			costText.text = $"<color=red>{cost}¢</color>";
		}
		else if (gold < cost)
		{
			costText.text = $"<color=orange>{cost}¢</color>";
		}
		else
		{
			costText.text = $"{cost}¢";
		}
	}
}
