/*
 * Tries the description markup on a sample text: bracketed numbers are recomputed against
 * attributes added to the controller, and each result is printed. Each outer match is a value
 * group such as "(a/b/c)", an attribute tag such as "{key}", or both together. Tags are read
 * first, so their summed attribute, icons and colour apply to the numbers in the same match.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

public class RegexTest : MonoBehaviour
{
    [SerializeField] private AttributeController attController;

    private void Start()
    {
        attController.AddAttributeValue("dmg", new AttributeValue(5,0));
        attController.AddAttributeValue("heal", new AttributeValue(0,0.5f));

        
        var testDesc =
            "Health: (20/23/26)\n" +
            "\n" +
            "Cloak and Dagger:\n" +
            "Slashes an enemy. If the rogue was out \n" +
            "of combat, deals extra damage.\n" +
            "-Damage: (2/2.5/3%){heal}\n" +
            "-Extra damage: (10/12.5/15)x\n" +
            "-Out of combat timer: 3 seconds\n" +
            "-Cooldown: (0/0.5/1){dmg}{heal}\n" +
            "-Range: Melee";
        
        // Without Singleline, '.' stops at line breaks, so matches stay on one line; the greedy
        // first alternative takes "(0/0.5/1){dmg}{heal}" whole, while "(10/12.5/15)x" matches only
        // "(10/12.5/15)".
        var regex = new Regex(@"\(.*\){.*}|{.*}|\(.*\)", RegexOptions.Multiline);
        for(Match m = regex.Match(testDesc); m.Success; m = m.NextMatch())
        {
            string finalText = "";
            var text = m.Value;
            var currentAtt = new AttributeValue();
            string icons = "";
            Color finalColor = Color.white;

            if (text.Contains("{"))
            {
                // Every tag adds its attribute and its icon; the colour comes from the first key
                // whose colour isn't white.
                for(Match m1 = Regex.Match(text, @"{([^{]+)}", RegexOptions.Multiline); m1.Success; m1 = m1.NextMatch())
                {
                    string att = m1.Groups[1].Value;
                    currentAtt += attController.GetAttribute(att);
                    icons += StatIconRegistry.GetStatIcon(att);
                    if (finalColor == Color.white)
                    {
                        finalColor = ColorManager.Instance.GetKeyColor(att);
                    }
                }
            }

            if (text.Contains("("))
            {
                for (Match m1 = Regex.Match(text, @"\(([^(]+)\)", RegexOptions.Multiline); m1.Success; m1 = m1.NextMatch())
                {
                    string att = m1.Groups[1].Value;
                    
                    int index = 0;

                    bool hasMultiple = false;
                    bool hasMult = false;

                    List<string> pieces = new List<string>();
                    // For "(2/2.5/3%)" the '%' is removed, the group counts as a multiplier, and
                    // each of 2, 2.5 and 3 is added to the summed attribute's Mult.
                    if (att.Contains('%')){
                        hasMult = true;
                        att = att.Replace("%", "");
                    }
                    
                    if (att.Contains('/'))
                    {
                        // With several pieces, the one at the controller's level is coloured; a
                        // single piece keeps index 0, so it is always coloured. A level outside
                        // the piece range colours none.
                        index = attController.GetLevel();
                        pieces.AddRange(att.Split('/'));
                        hasMultiple = true;
                    }
                    else pieces.Add(att);
                    
                    for (int j = 0; j < pieces.Count; j++)
                    {
                        // Invariant culture makes "2.5" parse the same in any locale.
                        float value = float.Parse(pieces[j], CultureInfo.InvariantCulture);
                        float total;
                        if (hasMult)
                        {
                            total = value + currentAtt.Mult;
                        }
                        else
                        {
                            // A plain number is wrapped as an attribute with zero mult and added
                            // to the summed attribute before its Value is read.
                            total = (new AttributeValue(value, 0) + currentAtt).Value;
                        }
                                
                        finalText += j == index ? new ColoredText(total.ToString(), finalColor) : total.ToString();
                        if(hasMultiple && j < pieces.Count-1) finalText += "/";
                    }

                    // The percent sign is added back in the key colour, then all collected icons
                    // follow.
                    if(hasMult) finalText += new ColoredText("%", finalColor);
                    finalText += icons;
                }
            }
            print(finalText);
        }
    }

    private void Update()
    {
        
    }
}
