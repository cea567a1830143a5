/*
 * Extends TooltipCell with a list of stat lines for heroes and pets. SetupStatusValues builds
 * formatted lines into statsText, either from an item's effects or from an AttributeController's
 * values. SetupStatusInTooltip then turns each line into a spawned label under statusList, and
 * also sends it to the side panel when classic tooltips are off.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TooltipCellHero : TooltipCell
{
    [SerializeField] GameObject statusList;
    /// <summary>
    /// Labels spawned by SetupStatusInTooltip, which are destroyed and cleared on each rebuild.
    /// </summary>
    [SerializeField] List<GameObject> listOfStatus = new List<GameObject>();
    [SerializeField] public List<string> statsText = new List<string>();
    public bool IsPet;

    public void SetupStatusInTooltip()
    {
        ClenUpStatus();
        foreach (var item in statsText)
        {
            var _statusItem = Instantiate(statPrefab, statusList.transform.position, Quaternion.identity, statusList.transform);
            _statusItem.GetComponent<TMP_Text>().text = item;
            listOfStatus.Add(_statusItem);
            // Side is null in classic mode, so this feeds the side panel only otherwise.
            ClassicTooltips.Side?.CreateTextCell(item, SideToolTipManager.SideToolTipType.ATRIBUTES);
        }
    }

    public void SetupStatusInTooltipPets()
    {
        // Outside classic mode, pets get only PETS side-panel cells and no labels.
        if (ClassicTooltips.Enabled) { SetupStatusInTooltip(); return; }
        foreach (var item in statsText)
            SideToolTipManager.Instance.CreateTextCell(item, SideToolTipManager.SideToolTipType.PETS);
    }

    public void ClenUpStatus()
    {
        foreach (var item in listOfStatus) Destroy(item);
        listOfStatus.Clear();
    }

    public void SetupStatusValues(ItemData _item)
    {
        if (!_item) return;

        foreach (var itemAux in _item.itemEffects)
        {
            string _stat = itemAux.Attribute.Key;
            string _icon = StatIconRegistry.GetStatIcon(_stat);
            if (_icon == "") continue;

            AttributeValue _attRef = itemAux.Attribute.Value;
            // Flat is rounded to one decimal and Mult to a whole percent: Flat 2.46 gives "2.5",
            // and Mult 0.4 gives "0%", which is then skipped.
            List<string> _valuesToAdd = new List<string>
            {
                (Mathf.RoundToInt(_attRef.Flat * 10f) / 10f).ToString(),
                Mathf.RoundToInt(_attRef.Mult).ToString() + "%"
            };

            foreach (var value in _valuesToAdd)
            {
                if (value == "0" || value == "0%") continue;

                string _test = "";
                if (!itemAux.Restrictions.IsEmpty())
                {
                    // The first restriction picks the prefix, OnPosition for front, back, left or
                    // right and OnSynergy otherwise; every restriction is then listed in its own
                    // color.
                    string _firstRestriction = itemAux.Restrictions[0];
                    if (_firstRestriction == "front" || _firstRestriction == "back" || _firstRestriction == "left" || _firstRestriction == "right")
                        _test += $"{Lean.Localization.LeanLocalization.GetTranslationText("OnPosition")} ";
                    else
                        _test += $"{Lean.Localization.LeanLocalization.GetTranslationText("OnSynergy")} ";

                    foreach (var item in itemAux.Restrictions)
                    {
                        string text = Lean.Localization.LeanLocalization.GetTranslationText(item);
                        _test += $"{new ColoredText(text, ColorManager.Instance.GetKeyColor(item))} ";
                    }
                }

                _test += _icon;
                // Negative values carry their own minus sign, so a plus is added only to the rest.
                _test += (string)new ColoredText(value.StartsWith("-") ? "" : "+", ColorManager.Instance.GetKeyColor(_stat));
                _test += (string)new ColoredText(value + " " + StatIconRegistry.GetStatName(_stat), ColorManager.Instance.GetKeyColor(_stat));

                if (itemAux.Group == ItemGroupType.Party)
                    _test += $" {Lean.Localization.LeanLocalization.GetTranslationText("(PARTY)")}";

                // Lines are appended, so earlier entries stay unless the caller clears statsText.
                statsText.Add(_test);
            }
        }
    }

    public void SetupStatusValues(AttributeController _att)
    {
        // Copied, so adding the starting values leaves the controller's values untouched; a
        // starting key already present would make Add throw.
        var _attributes = new Dictionary<string, AttributeValue>(_att.GetAttributeValues());
        if (!_att.Initialized)
        {
            foreach (var item in _att.GetStartingKeyValues())
                _attributes.Add(item.Key, item.Value);

            // In duels, uninitialized non-pet hp is shown at 1.5 times its Value, so 40 becomes
            // 60.
            if (DuelProgressManager.IsGameModeDuel && !IsPet && _attributes.TryGetValue("hp", out var att))
                _attributes["hp"] = new AttributeValue(att.Value * 1.5f, 0f);
        }

        // Lines are inserted from index 0 upward, so they come first in statsText, in dictionary
        // order, ahead of lines already there.
        int _indexer = 0;
        foreach (var item in _attributes)
        {
            string _icon = StatIconRegistry.GetStatIcon(item.Key);
            if (_icon == "") continue;

            if (item.Value.Flat == 0 && item.Value.Mult == 0) continue;

            if (item.Value.Flat != 0)
            {
                // Shows Value rather than Flat, floored to one decimal, with hp at least 5; 12.37
                // shows as 12.3.
                float flatValue = item.Value.Value;
                if (item.Key == "hp") flatValue = Mathf.Max(flatValue, 5f);

                statsText.Insert(_indexer, "");
                statsText[_indexer] += _icon + $"<color={ColorManager.Instance.GetKeyHex(item.Key)}>" + (Mathf.Floor(flatValue * 10f) / 10f).ToString() + $"</color>";
                _indexer++;
            }
            else if (item.Key != "ad" && item.Key != "ap")
            {
                // Reached for percent-only stats other than ad and ap, floored to a whole percent.
                statsText.Insert(_indexer, "");
                statsText[_indexer] += _icon + $"<color={ColorManager.Instance.GetKeyHex(item.Key)}>" + Mathf.Floor(item.Value.Mult).ToString() + "%</color>";
                _indexer++;
            }
        }
    }
}
