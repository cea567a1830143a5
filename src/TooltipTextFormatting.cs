/*
 * Builds rich-text tooltip strings for heroes and synergies. Each builder returns four (string,
 * string) pairs in the order name, level or tier line, description, footer. SetUpSynergy places
 * the extended description and the flavor text in the second slot of the last two pairs. For
 * synergies, a temporary AttributeController is set to the current tier and passed to
 * ParseAttributeValue, which turns "(values){scale}" markup in translated templates into computed,
 * colored numbers with stat icons. ColorizeByTier and Highlight color labels, numbers and
 * slash-separated per-tier lists, fading the entries that are not the current tier.
 */
using UnityEngine;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;


public static class TooltipTextFormatting
{
    private static readonly Color colorHighlight = new Color32(224, 216, 198, 255);
    /// <summary>
    /// Label color for leading "Label:" text in ColorizeByTier; it is darkened when the label
    /// contains "-" or "*".
    /// </summary>
    private static readonly Color colorInfo = new Color32(230, 234, 130, 255);
    /// <summary>
    /// Gray used for slash-list entries that are not the selected tier, and for values in
    /// ColorizeByTier when colorAnyway is false and the tier is 0 or below.
    /// </summary>
    private static readonly Color colorFaded = new Color32(123, 122, 120, 255);

    /// <summary>
    /// A null hero yields four placeholder pairs, so callers always receive exactly four entries.
    /// </summary>
    public static (string, string)[] SetHeroRework(HeroDataRework heroData, bool isShop = false)
    {
        if (heroData == null) return new (string, string)[]
        {
            ("TODO", "TODO"),
            ("TODO", "TODO"),
            ("TODO", "TODO"),
            ("TODO", "TODO")
        };
        // The loop suffix, including its trailing newline, is added only when LoopLevel is
        // non-zero; Level 5 with LoopLevel 2 gives "5 / <translated> 2\n".
        string levelText = heroData.Level + (heroData.LoopLevel == 0 ? "" : $" / {"HeroExtraLoopLevels".GetTranslation()} {heroData.LoopLevel}\n");
        var isMaxLevel = heroData.IsMaxLevel();
        var remainingTokens = heroData.TokensForNextLevel - heroData.Tokens;
        string tokensLeftText = isMaxLevel ? "max lvl".GetTranslation() : remainingTokens + " " + "tokens left".GetTranslation();


        // Creative mode replaces the token text even when the hero is at max level.
        if (IsCreativeModeAux.IsCreativeMode)
        {
            tokensLeftText = "MaxHeroLevelCreativeMode".GetTranslation();
        }

        string levelInfo = "Level".GetTranslation() + " " + levelText + " (" + tokensLeftText + ")";

        // In the shop the parenthesised token or max-level note is dropped, leaving only the level
        // text.
        if (isShop)
        {
            levelInfo = "Level".GetTranslation() + " " + levelText;
        }

        string nameInfo = heroData.Name;
        string synergyInfo = levelInfo + "\n";
        // Each synergy name is translated through the "synergyName_" key, tinted with its own
        // color and followed by a space, all on the line after the level text.
        foreach (var synergy in heroData.HeroSynergies)
        {
            synergyInfo += new ColoredText(("synergyName_" + synergy.Name).GetTranslation(), synergy.Color) + " ";
        }
        string description = ColorizeByTier("TODO", heroData.Level, colorHighlight); 
        string shortDescription = ColorizeByTier("TODO", heroData.Level, colorHighlight); 

        string holdShiftText = "holdShiftForMoreInfo".GetTranslation();
        return new (string, string)[]
        {
            (nameInfo, nameInfo),
            (synergyInfo, synergyInfo),
            (description, shortDescription),
            (holdShiftText, "TODO")
        };
    }

    /// <summary>
    /// amount is compared against MaxStacks and passed to the bonus's tier helpers, so it drives
    /// both the tier label and the values shown.
    /// </summary>
    public static (string, string)[] SetUpSynergy(SynergyData synergy, int amount)
    {
        string synergyName = new ColoredText(("synergyName_" + synergy.Name).GetTranslation(), synergy.Color);
        string nextTierInfo;
        var synergyBonus = synergy.GetComponent<SynergyBonusBase>();
        // Reaching or exceeding MaxStacks shows "max tier" instead of a count to the next tier.
        if (synergyBonus.MaxStacks <= amount)
        {
            nextTierInfo = " (" + "max tier".GetTranslation() + ")";
        }
        else
        {
            var amountForNextTier = synergyBonus.GetAmountForNextTier(amount);
            string heroText = "hero".GetTranslation();
            string synergyHeroesText = "synergyHeroes".GetTranslation();
            // The singular word is used only when exactly one more is needed, for example "(+1
            // hero for next tier)" versus "(+2 ... for next tier)".
            nextTierInfo = $"\n(+{amountForNextTier} {(amountForNextTier == 1 ? heroText : synergyHeroesText)} " + "for next tier".GetTranslation() + ")";
        }

        int tier = synergyBonus.GetCurrentTier(amount);

        // A tier of 0 or below shows the locked text with a sprite tag in place of a tier number.
        string tierText = (tier <= 0 ? "(" + "Tier Locked".GetTranslation() + " <sprite=10>)" : "Tier".GetTranslation() + " " + tier) + nextTierInfo;

        var synergyFake = new GameObject("Temp Synergy GO");
        var attributeController = synergyFake.AddComponent<AttributeController>();
        // The level is tier minus one, so tier 1 selects index 0 of slash lists such as
        // "(10/20/30)", tier 3 selects 30, and tier 0 gives -1, which matches no index.
        attributeController.SetLevel(tier - 1);
        if (!DuelProgressManager.IsGameModeDuel)
        {
            foreach (var attribute in synergyBonus.attributesPerLoop)
            {
                // Per-loop bonuses are multiplied by the current loop, so a value of 5 on loop 3
                // adds 15; duel mode skips them entirely.
                attributeController.AddAttributeValue(attribute.Key, attribute.Value * MapGlobalInfo.currentLoop);
            }
        }
        // Both texts pass through ParseAttributeValue first and only then through
        // ReplaceColorTags, and both use the same controller state.
        string description = ColorManager.Instance.ReplaceColorTags(ParseAttributeValue(("synergyDesc_" + synergy.Name).GetTranslation(), attributeController, tier));
        string descriptionExt = ColorManager.Instance.ReplaceColorTags(ParseAttributeValue(("synergyDescExt_" + synergy.Name).GetTranslation(), attributeController, tier));

        // The temporary object exists only so that AttributeController can be added as a
        // component; it is destroyed after both parses have read it.
        Object.Destroy(synergyFake);

        string holdShiftText = "holdShiftForMoreInfo";
        return new (string, string)[]
        {
            (synergyName, synergyName),
            (tierText, tierText),
            (description, descriptionExt),
            (holdShiftText.GetTranslation(), ("synergyFlavor_" + synergy.Name).GetTranslation())
        };
    }

    /// <summary>
    /// Colors a leading label, any parenthesised group and bare numbers; a slash list inside
    /// parentheses highlights only the entry for tier. Parentheses are kept only in the slash-list
    /// case.
    /// </summary>
    public static string ColorizeByTier(string text, int tier, Color color, bool colorAnyway = true)
    {
        int lastIndex = 0;
        string toReturn = "";
        // The alternatives are: a lazy parenthesised group (content in group 1), a number with an
        // optional decimal part and optional "s", or text from the start of the string up to the
        // last colon on the first line.
        foreach (Match match in Regex.Matches(text, "\\((.*?)\\)|(\\d+(\\.\\d+)?(s)?)|(^).*:", RegexOptions.IgnoreCase))
        {
            var matchValue = match.Value;
            toReturn += text.Substring(lastIndex, match.Index - lastIndex);

            lastIndex = match.Index + match.Length;
            string toAdd;
            // Any match containing a colon is treated as a label, including a parenthesised group
            // that holds a colon.
            if (matchValue.Contains(":"))
            {
                Color labelColor = colorInfo;
                if (matchValue.Contains("-"))
                {
                    // Intensity -0.3 keeps 70% of each channel; the "*" case below keeps 40%.
                    labelColor = ChangeIntensity(labelColor, -0.3f);
                }
                else if (matchValue.Contains("*"))
                {
                    labelColor = ChangeIntensity(labelColor, -0.6f);
                }
                toAdd = new ColoredText(matchValue, labelColor);
            }
            else if (matchValue.Contains("/"))
            {
                string innerContent = match.Groups[1].Value;
                toAdd = "(" + Highlight(innerContent, tier, color) + ")";
            }
            else if (colorAnyway)
            {
                if (matchValue.Contains("("))
                {
                    matchValue = match.Groups[1].Value;
                }
                toAdd = new ColoredText(matchValue, color);
            }
            else if (tier > 0)
            {
                if (matchValue.Contains("("))
                {
                    matchValue = match.Groups[1].Value;
                }
                toAdd = new ColoredText(matchValue, color);
            }
            else
            {
                if (matchValue.Contains("("))
                {
                    matchValue = match.Groups[1].Value;
                }
                toAdd = new ColoredText(matchValue, colorFaded);
            }
            toReturn += toAdd;
        }
        toReturn += text.Substring(lastIndex, text.Length - lastIndex);
        return toReturn;
    }

    /// <summary>
    /// Splits on "/" and re-joins the pieces. With number -1 every piece gets color; otherwise only
    /// piece number-1 does, so tier 2 on "10/20/30" highlights 20, and tier 0 or a tier past the
    /// end fades all pieces.
    /// </summary>
    static string Highlight(string piece, int number, Color color)
    {
        var pieces = piece.Split('/');
        var toReturn = "";

        for (int i = 0; i < pieces.Length; i++)
        {
            if (number == -1)
            {
                toReturn += new ColoredText(pieces[i], color);
            }
            else if (i == number - 1)
            {
                toReturn += new ColoredText(pieces[i], color);
            }
            else
            {
                toReturn += new ColoredText(pieces[i], colorFaded);
            }

            if (i < pieces.Length - 1)
            {
                toReturn += "/";
            }
        }

        return toReturn;
    }

    /// <summary>
    /// Scales r, g and b by 1 + percentage and leaves alpha unchanged; for example, 230 * 0.7 gives
    /// about 161.
    /// </summary>
    private static Color ChangeIntensity(Color color, float percentage)
    {
        Color scaledColor = color;
        scaledColor.r *= 1 + percentage;
        scaledColor.g *= 1 + percentage;
        scaledColor.b *= 1 + percentage;
        return scaledColor;
    }

    public static (string, string) ParseAttributeValue((string, string) texts, AttributeController attributeController, int currentLevel = 0)
    {
        return (ParseAttributeValue(texts.Item1, attributeController, currentLevel), ParseAttributeValue(texts.Item2, attributeController, currentLevel));
    }

    /// <summary>
    /// Replaces value groups such as "(10/20/30){ad}", bare "{scale}" tags and bare "(values)" with
    /// numbers scaled by the controller's attributes, plus percentage and icon annotations. Null
    /// text is returned as is, and text outside matches is copied unchanged.
    /// </summary>
    public static string ParseAttributeValue(string text, AttributeController attributeController, int currentLevel = 0)
    {
        if (text == null) return text;
        int lastIndex = 0;
        string toReturn = "";
        bool first = true;
        // Carriage returns are removed before matching, so Windows line endings do not end up in
        // match text or in the copied output.
        text = text.Replace("\r", "");
        // Alternatives in order: a value group followed by one or more scale tags, a lone scale
        // tag, or a lone value group. The inner classes stop at "(" or "{", so groups cannot nest.
        foreach (Match match in Regex.Matches(text, "\\([^(]+\\)({[^{]+})+|{[^{]+}|\\([^(]+\\)", RegexOptions.IgnoreCase))
        {
            string toAdd = "";
            var group = match.Value;
            toReturn += text.Substring(lastIndex, match.Index - lastIndex);
            lastIndex = match.Index + match.Length;
            float attFlat = 0;
            float attFlatBoost = 0;
            float attMultBoost = 0;
            string icons = "";
            // White marks that no key color has been chosen yet; the first scale whose key color
            // is not white supplies the color for the values.
            Color finalColor = Color.white;
            bool hideValue = false;
            bool firstScale = true;
            List<string> scalesUsed = new List<string>();

            if (group.Contains("{"))
            {
                foreach (Match scale in Regex.Matches(group, "{([^{]+)}", RegexOptions.IgnoreCase))
                {
                    float flatAmount = 0;
                    float multAmount = 0;
                    string scaleMatchValue = scale.Groups[1].Value;
                    // A tag like "{ad-50/75}" names the scale "ad" and sets per-level percentages
                    // of 50 and 75. Without "-", the percentage stays 100.
                    string[] scaleSplit = scaleMatchValue.Split("-");
                    float percentage = 100;
                    List<float> percentages = new List<float>();
                    if (scaleSplit.Count() > 1)
                    {
                        scaleMatchValue = scaleSplit[0];
                        percentages.AddRange(scaleSplit[1].Split("/").Select(x => float.Parse(x, NumberStyles.Any, CultureInfo.InvariantCulture)));
                        // With a controller, the percentage is taken at the controller's level;
                        // without one, the first listed percentage is used.
                        percentage = attributeController ? percentages.SafeIndex(attributeController.GetLevel()) : percentages[0];
                    }
                    if (attributeController)
                    {
                        // "haste" is looked up as "cdr", but the original name is still used for
                        // colors, icons, starting values and scalesUsed.
                        var attributeValue = attributeController.GetAttribute(scaleMatchValue == "haste" ? "cdr" : scaleMatchValue);
                        flatAmount += attributeValue.Flat * percentage / 100;
                        multAmount += attributeValue.Mult;

                        // Before initialization, the starting value stored under the same key is
                        // added on top of the current attribute value.
                        if (!attributeController.Initialized)
                        {
                            var startingValue = attributeController.GetStartingKeyValues().Where(x => x.Key == scaleMatchValue).FirstOrDefault();
                            if (startingValue != null)
                            {
                                flatAmount += startingValue.Value.Flat * percentage / 100;
                                multAmount += startingValue.Value.Mult;
                            }
                        }
                    }

                    if (finalColor == Color.white)
                    {
                        finalColor = ColorManager.Instance.GetKeyColor(scaleMatchValue);
                    }

                    string icon = StatIconRegistry.GetStatIcon(scaleMatchValue);

                    if (icon != "")
                    {
                        // A scale with no percentage list appends only its icon. A list produces "
                        // (+50/75%icon)", with the entry at the current level in the key color and
                        // the others faded.
                        if (!first || percentages.IsEmpty())
                        {
                            icons += icon;
                        }
                        else
                        {
                            if (firstScale)
                            {
                                icons += " ";
                            }
                            Color scaleColor = ColorManager.Instance.GetKeyColor(scaleMatchValue);
                            icons += new ColoredText("(+", scaleColor);
                            int level = currentLevel;
                            if (attributeController)
                            {
                                level = attributeController.GetLevel();
                            }

                            if (percentages.IsEmpty()) percentages.Add(100f);

                            for (int i = 0; i < percentages.Count; i++)
                            {
                                float targetPercentage = Mathf.Floor(percentages[i]);
                                icons += new ColoredText("" + targetPercentage, (percentages.Count == 1 || i == level) ? scaleColor : colorFaded);
                                if (i < percentages.Count - 1)
                                {
                                    icons += new ColoredText("/", scaleColor);
                                }
                            }

                            icons += new ColoredText("%", scaleColor);
                            icons += icon;
                            icons += new ColoredText(")", scaleColor);
                        }
                    }
                    else
                    {
                        if (firstScale)
                        {
                            icons += " ";
                        }
                    }

                    // A "cdr" key as the first scale switches the numbers to CalculateCooldown
                    // instead of the additive formula.
                    if (firstScale && scaleMatchValue == "cdr")
                    {
                        hideValue = true;
                    }
                    firstScale = false;

                    // A scale that has a multiplier but no flat amount becomes a final multiplier
                    // weighted by its percentage. Otherwise its Mult boosts only the flat part.
                    if (flatAmount == 0 && multAmount > 0)
                    {
                        attMultBoost += multAmount * percentage / 100;
                        multAmount = 0;
                    }

                    attFlat += flatAmount;
                    attFlatBoost += multAmount;
                    scalesUsed.Add(scaleMatchValue);
                }
            }

            if (group.Contains("("))
            {
                foreach (Match valueMatch in Regex.Matches(group, "\\(([^(]+)\\)", RegexOptions.IgnoreCase))
                {
                    string groupValue = valueMatch.Groups[1].Value;
                    int selectedIndex = currentLevel;
                    bool containsPotentialDivision = false;
                    bool shouldBePercentage = false;
                    List<string> values = new List<string>();
                    // A "%" inside the value group is stripped before parsing and re-appended
                    // after the numbers.
                    if (groupValue.Contains('%'))
                    {
                        shouldBePercentage = true;
                        groupValue = groupValue.Replace("%", "");
                    }
                    // For slash lists, the controller's level overrides currentLevel as the
                    // selected index, and the output is wrapped in parentheses with "/" between
                    // the values.
                    if (groupValue.Contains('/'))
                    {
                        if (attributeController)
                        {
                            selectedIndex = attributeController.GetLevel();
                        }
                        values.AddRange(groupValue.Split('/'));
                        if (first)
                        {
                            containsPotentialDivision = true;
                        }
                    }
                    else
                    {
                        values.Add(groupValue);
                    }

                    if (containsPotentialDivision)
                    {
                        toAdd += "(";
                    }

                    for (int i = 0; i < values.Count; i++)
                    {
                        // Every value in the list is computed and printed. Values that fail to
                        // parse are skipped along with their separator, and only the one at
                        // selectedIndex keeps finalColor unless the list has a single value.
                        if (first || i == selectedIndex)
                        {
                            if (float.TryParse(values[i], NumberStyles.Any, CultureInfo.InvariantCulture, out float result))
                            {
                                float finalResult;
                                // Worked example: "(10){ad}" with Flat 20 gives 10 + 20 = 30;
                                // adding a mult-only scale with Mult 50 gives 30 * 1.5 = 45. A
                                // percentage group with no flat scaling simply adds the boosts as
                                // points.
                                if (hideValue && attributeController) finalResult = attributeController.CalculateCooldown(new AttributeValue(result, 0f), scalesUsed);
                                else if (shouldBePercentage && attFlat == 0) finalResult = result + attFlatBoost + attMultBoost;
                                else finalResult = (result + attFlat * ((100 + attFlatBoost) / 100)) * ((100 + attMultBoost) / 100);

                                // Truncates to two decimals, so 12.349 becomes 12.34.
                                finalResult = Mathf.Floor(finalResult * 100) / 100;
                                toAdd += new ColoredText("" + finalResult, (values.Count == 1 || i == selectedIndex) ? finalColor : colorFaded);
                                if (containsPotentialDivision && i < values.Count - 1)
                                {
                                    toAdd += "/";
                                }
                            }
                        }
                    }
                    if (containsPotentialDivision)
                    {
                        toAdd += ")";
                    }

                    if (shouldBePercentage)
                    {
                        // The appended "%" is faded only when currentLevel is negative.
                        toAdd += new ColoredText("%", currentLevel >= 0 ? finalColor : colorFaded);
                    }
                }
            }

            // Icons and percentage notes follow the numbers. A bare "{scale}" match produces only
            // this icon text.
            toAdd += icons;
            toReturn += toAdd;
        }
        toReturn += text.Substring(lastIndex, text.Length - lastIndex);
        return toReturn;
    }
}
