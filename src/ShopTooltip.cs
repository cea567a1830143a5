/*
 * Drives a single shop tooltip that follows the mouse and shows a title, a synergy line, a
 * description and a small footer. Each SetUp overload clears all four texts, fills them as
 * normal/shifted pairs and calls RenderTooltip. RenderTooltip shows the shifted half while the
 * advanced input is held and hides any empty text. Update re-renders when that input changes or
 * Space is released, and repositions the tooltip every frame. ColorizeByTier colors the
 * description, highlighting numbers, parenthesized tier lists and leading labels.
 */
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

public class ShopTooltip : MonoBehaviour
{
    /// <summary>
    /// Only the first instance survives Awake. Later instances destroy their own object.
    /// </summary>
    public static ShopTooltip Instance;
    [SerializeField]
    private Color colorFaded;
    [SerializeField]
    private Color colorHighlight;
    [SerializeField]
    private Color colorInfo;
    [SerializeField]
    private TMP_Text description;
    [SerializeField]
    private TMP_Text small;
    [SerializeField]
    private TMP_Text synergies;
    [SerializeField]
    private TMP_Text title;
    
    private Camera cam;


    /// <summary>
    /// Each pair holds the text shown normally and the text shown while the advanced input is held.
    /// </summary>
    private (string normal, string shifted) descriptionText;
    private (string normal, string shifted) smallText;
    private (string normal, string shifted) synergiesText;
    private (string normal, string shifted) titleText;

    private RectTransform rectTransform;
    private bool hideShit;


    private void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        cam = Camera.main;
        rectTransform = GetComponent<RectTransform>();
    }

    private void Start()
    {
        // Hidden at start so it stays invisible until a SetUp call activates it through
        // RenderTooltip.
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // RenderTooltip returns early while Space is held, so releasing Space applies any content
        // set in the meantime.
        if (Input.GetKeyUp(KeyCode.Space))
        {
            RenderTooltip();
        }

        FollowMouse();

        // Both press and release re-render, so the view switches between normal and shifted text
        // as the modifier changes. The classic input is checked only when it is active.
        if (InputManager.PlayerControls.ShopActions.Shift.WasPressedThisFrame() || InputManager.PlayerControls.ShopActions.Shift.WasReleasedThisFrame())
        {
            RenderTooltip();
        }
        else if (ClassicInput.Active && (ClassicInput.AdvancedTooltip.WasPressedThisFrame() || ClassicInput.AdvancedTooltip.WasReleasedThisFrame()))
        {
            RenderTooltip();
        }
    }

    /// <summary>
    /// A hero without level data uses tier -1, which highlights every value in slash-separated
    /// lists.
    /// </summary>
    public void SetUp(Heroes.Hero hero)
    {
        ClearTexts();

        string txt = hero.Name;
        titleText = (txt, txt);
        txt = "";
        foreach (SynergyData synergy in hero.HeroSynergies)
        {
            txt += $"{new ColoredText(synergy.Name, synergy.Color)} ";
        }

        synergiesText = (txt, txt);

        string text = ColorizeByTier(hero.TooltipText, -1, colorHighlight);
        string textExt = ColorizeByTier(hero.TooltipTextExtended, -1, colorHighlight);
        descriptionText = (text, textExt);

        // The footer prompts for shift normally and shows the flavor text while shift is held.
        smallText = ($"(Hold shift for more information)", hero.FlavorText);
        RenderTooltip();
    }

    public void SetUp(HeroData heroData)
    {
        Heroes.Hero hero = heroData.Hero;
        int monsterLevel = heroData.Level;
        bool max = heroData.Level == heroData.MaxLevel;
        // Tokens still needed for the next level. For example, 5 per level with 2 held shows "3
        // tokens left"; at max level the text reads "max lvl" instead.
        int tokensDelta = heroData.TokensPerLevel - heroData.Tokens;
        string tokenText = max ? "max lvl" : $"{tokensDelta} tokens left";
        string heroLevel = $"Level {heroData.Level} ({tokenText})";

        ClearTexts();
        string txt = hero.Name;
        titleText = (txt, txt);
        txt = $"{heroLevel}\n";
        foreach (SynergyData synergy in hero.HeroSynergies)
        {
            txt += $"{new ColoredText(synergy.Name, synergy.Color)} ";
        }

        synergiesText = (txt, txt);

        // The hero's level picks which slash-separated value is highlighted. For example, level 2
        // highlights 20 in (10/20/30).
        string text = ColorizeByTier(hero.TooltipText, monsterLevel, colorHighlight);
        string textExt = ColorizeByTier(hero.TooltipTextExtended, monsterLevel, colorHighlight);
        descriptionText = (text, textExt);

        string smallTextN = $"(Hold shift for more information)";
        string smallTextS = hero.FlavorText;
        smallText = (smallTextN, smallTextS);
        RenderTooltip();
    }

    public void SetUp(SynergyData synergy, int amount)
    {
        ClearTexts();
        string txt = new ColoredText(synergy.Name, synergy.Color);
        titleText = (txt, txt);
        string extra;
        SynergyBonusBase syn = synergy.GetComponent<SynergyBonusBase>();
        // At or above the stack cap the synergy is marked MAX. Otherwise the text tells how many
        // more heroes reach the next tier, using the singular for one.
        if (syn.MaxStacks <= amount)
        {
            extra = " (MAX)";
        }
        else
        {
            int next = syn.GetAmountForNextTier(amount);
            extra = $"\n(+{next} {(next == 1 ? "hero" : "heroes")} for next tier)";
        }

        int tier = syn.GetCurrentTier(amount);
        // A tier of 0 or below shows the locked label with an inline sprite instead of a tier
        // number.
        txt = $"{(tier <= 0 ? $"(Tier Locked <sprite=10>)" : $"Tier {tier}")}{extra}";
        synergiesText = (txt, txt);
        // Synergy descriptions use TooltipTextFormatting's tier coloring with the synergy's own
        // color, and then ColorManager replaces the color tags.
        string text = ColorManager.Instance.ReplaceColorTags(TooltipTextFormatting.ColorizeByTier(synergy.EffectDescription, tier, synergy.Color, false));
        string textExt = ColorManager.Instance.ReplaceColorTags(TooltipTextFormatting.ColorizeByTier(synergy.EffectDescriptionExtended, tier, synergy.Color, false));
        descriptionText = (text, textExt);
        smallText = ($"(Hold shift for more information)", synergy.FlavorText);
        RenderTooltip();
    }

    public void SetUp(TokenDisplay token)
    {
        ClearTexts();
        // Token tooltips set only the title and footer. The synergy and description texts stay
        // empty and are hidden.
        string txt = $"{token.Count}x{new ColoredText(token.Synergy.Name, token.Synergy.Color)}";
        titleText = (txt, txt);
        smallText = ("(Drag to a hero in your party to level it up!)", "(Drag to a hero in your party to level it up!)");
        RenderTooltip();
    }

    public void SetTokenRework(SynergyData data, int count)
    {
        ClearTexts();
        string txt = $"{count}x{new ColoredText(data.Name, data.Color)}";
        titleText = (txt, txt);
        smallText = ("(Drag to a hero in your party to level it up!)", "(Drag to a hero in your party to level it up!)");
        RenderTooltip();
    }

    public void SetUp(string title, string synergy, string description, string small)
    {
        ClearTexts();
        titleText = (title, title);
        synergiesText = (synergy, synergy);
        descriptionText = (description, description);
        smallText = (small, small);
        RenderTooltip();
    }

    
    public void End()
    {
        // The bool check on gameObject skips the call once the object is destroyed.
        if (gameObject)
        {
            gameObject.SetActive(false);
        }
    }

    private void FollowMouse()
    {
        // Camera.main is fetched on every call, so a change of main camera is picked up.
        cam = Camera.main;
        Vector3 mousePosition = cam.ScreenToWorldPoint(Input.mousePosition);

        // When the cursor is right of world x=0, the pivot moves to the right edge so the box
        // opens leftward; on the left it opens rightward. The vertical pivot follows the mouse's
        // screen fraction: a mouse at 270 of 1080 pixels gives 0.25.
        rectTransform.pivot = new Vector2(mousePosition.x > 0 ? 1f : 0f, Input.mousePosition.y / cam.pixelHeight);
        // The half-unit offset places the box beside the cursor rather than under it.
        transform.position = new Vector3(mousePosition.x - (mousePosition.x > 0 ? .5f : -.5f), mousePosition.y);
    }

    private string ColorizeByTier(string text, int tier, Color color, bool colorAnyway = true)
    {
        //a regex to identify numbers with optional decimal places (e.g., "2", "4.5"),
        //including optional "s", as well as anything within parenthesis or any text up to a colon at the start of a line.

        string newText = "";
        int lastIndex = 0;
        // Alternatives are tried in order: a parenthesized group, a number with optional decimals
        // and a trailing s (such as 4.5s), or a line from its start up to its last colon. The last
        // works because .* is greedy and does not cross newlines.
        for (Match match = Regex.Match(text, @"\((.*?)\)|(\d+(\.\d+)?(s)?)|(^).*:",
                 RegexOptions.Multiline
             ); match.Success; match = match.NextMatch())
        {
            string matchValue = match.Value;

            // Copies the unmatched text between the previous match and this one unchanged.
            newText += text.Substring(lastIndex, match.Index - lastIndex);
            lastIndex = match.Index + match.Length;

            string addition;
            // Labels use colorInfo. They are dimmed by 30% if they contain "-" and by 60% if they
            // contain "*", with the dash checked first.
            if (matchValue.Contains(":"))
            {
                Color resultColor = colorInfo;
                if (matchValue.Contains("-"))
                {
                    resultColor = ChangeIntensity(resultColor, -.3f);
                }
                else if (matchValue.Contains("*"))
                {
                    resultColor = ChangeIntensity(resultColor, -.6f);
                }

                addition = $"{new ColoredText(matchValue, resultColor)}";
            }
            else if (matchValue.Contains("/"))
            {
                string subText = match.Groups[1].Value;
                addition = "(" + Highlight(subText, tier, color) + ")";
            }
            else if (colorAnyway)
            {
                addition = $"{new ColoredText(matchValue, color)}";
            }
            else
            {
                if (tier > 0)
                {
                    addition = $"{new ColoredText(matchValue, color)}";
                }
                else
                {
                    addition = $"{new ColoredText(matchValue, colorFaded)}";
                }
            }

            newText += addition;
        }

        // Appends the tail after the last match. With no matches, the text comes back unchanged.
        newText += text.Substring(lastIndex, text.Length - lastIndex);

        return newText;
    }

    private void ClearTexts()
    {
        descriptionText = ("", "");
        synergiesText = ("", "");
        titleText = ("", "");
        smallText = ("", "");
    }

    private void RenderTooltip()
    {
        // While Space is held, the tooltip keeps its current content. The Space-release check in
        // Update shows any newer content afterward.
        if (Input.GetKey(KeyCode.Space))
        {
            return;
        }

        bool shift = ClassicInput.AdvancedHeld;
        string titleFinal = shift ? titleText.shifted : titleText.normal;
        string synergiesFinal = shift ? synergiesText.shifted : synergiesText.normal;
        string descriptionFinal = shift ? descriptionText.shifted : descriptionText.normal;
        string smallFinal = shift ? smallText.shifted : smallText.normal;

        // An empty string hides its text object, so a section that SetUp left empty is not shown.
        title.gameObject.SetActive(titleFinal != "");
        title.text = titleFinal;

        synergies.gameObject.SetActive(synergiesFinal != "");
        synergies.text = synergiesFinal;

        description.gameObject.SetActive(descriptionFinal != "");
        description.text = descriptionFinal;

        small.gameObject.SetActive(smallFinal != "");
        small.text = smallFinal;

        // Activating here makes the tooltip visible after SetUp. FollowMouse then places it at
        // once instead of waiting for the next Update.
        gameObject.SetActive(true);
        FollowMouse();
    }

    /// <summary>
    /// number is a 1-based tier. A value of -1 colors every chunk; otherwise only chunk number-1 is
    /// highlighted and the rest are faded. For example, tier 2 on 10/20/30 highlights 20, and a
    /// tier of 0 or past the end fades every chunk.
    /// </summary>
    private string Highlight(string piece, int number, Color color)
    {
        string[] chunks = piece.Split('/');

        string newThing = "";

        for (int i = 0; i < chunks.Length; i++)
        {
            if (number == -1)
            {
                newThing += $"{new ColoredText(chunks[i], color)}";
            }
            else if (i == number - 1)
            {
                newThing += $"{new ColoredText(chunks[i], color)}";
            }
            else
            {
                newThing += $"{new ColoredText(chunks[i], colorFaded)}";
            }

            if (i < chunks.Length - 1)
            {
                newThing += "/";
            }
        }

        return newThing;
    }

    /// <summary>
    /// Scales each RGB channel by 1 plus the percentage, so -0.3 keeps 70% of each channel. Alpha
    /// is unchanged.
    /// </summary>
    private static Color ChangeIntensity(Color color, float percentage)
    {
        Color result = color;

        result.r *= 1 + percentage;
        result.g *= 1 + percentage;
        result.b *= 1 + percentage;

        return result;
    }
}
