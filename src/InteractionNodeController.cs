/*
 * Runs one map interaction node. When performLoadExternalInfo is set, Start lays the party's
 * heroes onto a five-slot board, picks a random interaction and gives one localized option to each
 * hero whose tags match one of its triggers. heroList, nodeOptions, nodeDescriptionResults,
 * selectedTriggers, nodeOptionContainers and partyCharacterSlots are parallel lists that share one
 * board index, and selectedOption points into them. Picking an option blocks further picks and
 * swaps the visible objects, and InteractionOptionSelected also retypes the description through
 * the ShowText coroutine. SetupLoot then grants the rewards, each helper placing a visual at the
 * next loot position, and finally completes and saves the node.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BRAVETOR.Utilities;
using BRAVETOR.Levels;
using System.Linq;
using Audio;
using Synergies;
using Lean.Localization;

//Script for the prefab called "A_Interaction_Chest_Variant" (so any chest in the game)
//This controls what gets given to the player, which otpion is highlighted etc.
public class InteractionNodeController : MonoBehaviour
{
    /// <summary>
    /// Option text per board slot, filled by LoadNodeData from localization. An empty string marks
    /// a slot with no option, which ShowHeroesThatHaveOptions, OverrideNodeInfo, MoveToNextOption
    /// and ChangeOption all test for.
    /// </summary>
    [SerializeField] List<string> nodeOptions = new List<string>();
    /// <summary>
    /// Result text per board slot, shown by ShowText once that slot's option is picked, indexed
    /// like nodeOptions.
    /// </summary>
    [SerializeField] List<string> nodeDescriptionResults = new List<string>();
    /// <summary>
    /// Indexed like nodeOptions. Each container needs a Selectable for the navigation splicing in
    /// OverrideNodeInfo and Image children in the fixed order ChangeOption reads by position.
    /// </summary>
    [SerializeField] List<GameObject> nodeOptionContainers = new List<GameObject>();  //The buttons containing the 2 or 3 choices you have

    [SerializeField] List<GameObject> listToHide; //Game objects that are shown before you select a menu option
    [SerializeField] List<GameObject> listToShow; //Game objects that are shown after you select a menu option
    /// <summary>
    /// Indexed like heroList. Child SpriteRenderers are addressed by position (1 to 5), so the slot
    /// prefab's child order has to stay as it is.
    /// </summary>
    [SerializeField] List<GameObject> partyCharacterSlots = new List<GameObject>(); //The characters on the board
    [SerializeField] UnityEngine.UI.Image spriteToChange;

    [SerializeField] Sprite spriteOnOpen;

    /// <summary>
    /// Used in order by GetNextLootPosition, one entry per reward visual, so it needs at least as
    /// many entries as visuals one pick can spawn.
    /// </summary>
    [SerializeField] List<GameObject> lootPositions; //Array of coordinates that the coins or item would spawn
    [SerializeField] AudioClip chestOpenSound;

    /// <summary>
    /// Filled by LoadNodeData in heroList order, with null where a slot has no usable hero.
    /// GiveLootFromSelected reads the entry at selectedOption.
    /// </summary>
    [SerializeField] List<InteractionNodeTriggerRework> selectedTriggers = new List<InteractionNodeTriggerRework>();

    //Different prefabs to show what items you received e.g. a new item or hero
    [SerializeField] GameObject goldIncomePrefab;
    [SerializeField] GameObject itemIncomePrefab;
    [SerializeField] GameObject tokenIncomePrefab;
    [SerializeField] GameObject heroIncomePrefab;

    [SerializeField] Color nodeColor;
    [SerializeField] string nodeName;
    [SerializeField] string nodeDescription;
    [SerializeField] TMP_Text nodeNameContainer;
    [SerializeField] SpriteRenderer nodeSublineContainer;
    [SerializeField] TMP_Text nodeDescriptionContainer;

    /// <summary>
    /// Filled by FixOrder in board order, not party order: board slot k holds party hero
    /// HeroListIndexToPartyDataIndex(k).
    /// </summary>
    [SerializeField] List<HeroDataRework> heroList = new List<HeroDataRework>();
    /// <summary>
    /// Tier badge sprites indexed by hero level minus one, so a level 1 hero uses tiers[0].
    /// </summary>
    [SerializeField] List<Sprite> tiers = new List<Sprite>();
    [SerializeField] Color deactivatedTextColor;
    [SerializeField] Color deactivatedHeroColor;
    /// <summary>
    /// When false, Start loads no party or interaction data and the serialized option lists are
    /// used as they are.
    /// </summary>
    [SerializeField] bool performLoadExternalInfo = false;
    [SerializeField] Sprite tutorialSprite;

    bool pickedAnOption; //You can only pick one reward
    /// <summary>
    /// Board index into the parallel lists. ChangeOption and MoveToNextOption set it, and every
    /// reward helper that acts on the chosen hero reads it.
    /// </summary>
    int selectedOption; //0 - 3
    /// <summary>
    /// Reset in Start. Each GetNextLootPosition call advances it by one.
    /// </summary>
    int lootPositionIndex; //0-2 (but only 2 spawns)

    string nodeDescriptionToShow;


    /// <summary>
    /// Set just before starting ShowText. A typing loop that is already running then restarts from
    /// the first character with the new nodeDescriptionToShow, instead of a second loop running
    /// beside it.
    /// </summary>
    bool forceRestartText;
    /// <summary>
    /// True while ShowText is typing. A ShowText started during that time exits at once.
    /// </summary>
    bool showingText;
    /// <summary>
    /// Set by SkipText. While true, ShowText stops waiting between steps, so the rest of the text
    /// is filled in within the same frame. It is cleared at each ShowText start.
    /// </summary>
    bool skipText;

    public void Start()
    {
        // Gives the child canvas the first camera found, so it has a camera to render and raycast
        // against.
        GetComponentInChildren<Canvas>().worldCamera = FindFirstObjectByType<Camera>();

        if (performLoadExternalInfo)
        {
            OverrideNodeInfo();
        }

        // Runs after loading, so the slot backgrounds reflect the freshly filled nodeOptions.
        ShowHeroesThatHaveOptions();

        lootPositionIndex = 0;
    }

    GameObject GetNextLootPosition()
    {
        // Returns the current entry, then advances: the first reward visual uses lootPositions[0]
        // and the second uses lootPositions[1].
        GameObject toReturn = lootPositions[lootPositionIndex];
        lootPositionIndex++;
        return toReturn;
    }

    public void SkipText()
    {
        skipText = true;
    }

    void ShowHeroesThatHaveOptions()
    {
        int i = 0;
        foreach (GameObject index in partyCharacterSlots)
        {
            // nodeOptions is read at the slot's own index, so it needs at least as many entries as
            // partyCharacterSlots.
            if (nodeOptions[i] != "")
            {
                index.GetComponentsInChildren<SpriteRenderer>()[3].color = Color.white; //Green BG
            }
            else
            {
                index.GetComponentsInChildren<SpriteRenderer>()[3].color = deactivatedHeroColor; //Red BG
            }

            i++;
        }
    }

    void LoadNodeData()
    {
        // Picks one interaction at random. Its nodeName builds every localization key below.
        InteractionNodeDataRework data = InteractionNodeData.Instance.GetRandomNodeInteraction();

        nodeColor = data.NodeColor;
        nodeName = data.NodeName;
        // For example, a node named Shrine reads the key InteractionDesc_Shrine.
        nodeDescription = ColorManager.Instance.ReplaceColorTags(LeanLocalization.GetTranslationText("InteractionDesc_" + nodeName));

        // Tags of the interaction's rewards. A hero takes part only if it shares at least one of
        // them.
        var tags = data.GetRewardTags();
        // Cleared so it refills in heroList order, keeping index i paired with hero i for
        // GiveLootFromSelected.
        selectedTriggers.Clear();

        for (int i = 0; i < heroList.Count; i++)
        {
            var hero = heroList[i];
            if (!hero)
            {
                // Empty slot: adding a null entry keeps the later indexes aligned.
                selectedTriggers.Add(null);
                continue;
            }

            var heroTags = new List<string>();

            var eController = hero.GetComponent<EntityController>();
            // The king is matched on its ID alone, not on its EntityController tags.
            if (hero.ID == "king")
            {
                heroTags.Add(hero.ID);
            }
            else
            {
                heroTags.AddRange(eController.Tags);
            }

            //Does this hero have any matching tags, if not no interactions are availible
            if (!tags.Intersect(heroTags).Any())
            {
                selectedTriggers.Add(null);
                continue;
            }

            //Search the list in reverse order so the hero or synergy chance options are always first
            for (int j = data.Triggers.Count - 1; j >= 0; j--)
            {
                // The first hit counting from the end wins and stops the search, so triggers later
                // in data.Triggers take priority. A slot with no hit leaves nodeOptions[i] as it
                // was.
                var trigger = data.Triggers[j];
                if (heroTags.Contains(trigger.Trigger))
                {
                    selectedTriggers.Add(trigger);

                    // Keys combine the node name and the trigger, e.g.
                    // InteractionOption_Shrine_king for the king on a node named Shrine.
                    nodeOptions[i] = ColorManager.Instance.ReplaceColorTags(LeanLocalization.GetTranslationText("InteractionOption_" + nodeName + "_" + trigger.Trigger));
                    nodeDescriptionResults[i] = ColorManager.Instance.ReplaceColorTags(LeanLocalization.GetTranslationText("InteractionConsequence_" + nodeName + "_" + trigger.Trigger));
                    break;
                }
            }
        }
    }

    bool CheckIfHeroIsInPosition(int _index, InteractionNodeTriggers _trigger) //Corners would be 0, 2, 6, 8
    {
        switch (_index)
        {
            case 0:
                if (_trigger.trigger == "center")
                {
                    return true;
                }
                break;
            case 1:
                if (_trigger.trigger == "front")
                {
                    return true;
                }
                break;
            case 2:
                if (_trigger.trigger == "right")
                {
                    return true;
                }
                break;
            case 3:
                if (_trigger.trigger == "back")
                {
                    return true;
                }
                break;
            case 4:
                if (_trigger.trigger == "left")
                {
                    return true;
                }
                break;
        }

        return false;
    }

    bool CheckIfHeroHaveSynergy(HeroDataRework _hero, InteractionNodeTriggers _trigger)
    {
        foreach (SynergyData synergy in _hero.HeroSynergies)
        {
            if (synergy.Name.Replace(" ", "").ToLower() == _trigger.trigger.Replace(" ", "").ToLower())
            {
                return true;
            }
        }

        return false;
    }

    bool CheckIfIsHero(HeroDataRework _hero, InteractionNodeTriggers _trigger)
    {
        return _hero.Name.Replace(" ", "").ToLower() == _trigger.trigger.Replace(" ", "").ToLower();
    }

    void LoadPartyData()
    {
        // Each slot is reset to the empty look first so no stale sprite is left behind, then a
        // real hero gets its sprite and tier badge. A null hero keeps the reset state.
        int i = 0;
        foreach (HeroDataRework index in heroList)
        {
            if (partyCharacterSlots[i])
            {
                //Reset
                partyCharacterSlots[i].GetComponentsInChildren<SpriteRenderer>()[3].sprite = null; //Sprite
                partyCharacterSlots[i].GetComponentsInChildren<SpriteRenderer>()[5].sprite = null; //Sprite
                partyCharacterSlots[i].GetComponentsInChildren<SpriteRenderer>()[5].color = deactivatedTextColor;

                if (index)
                {
                    partyCharacterSlots[i].GetComponentsInChildren<SpriteRenderer>()[3].sprite = index.Sprite; //HeroSprite
                    // A level 3 hero shows tiers[2].
                    partyCharacterSlots[i].GetComponentsInChildren<SpriteRenderer>()[5].sprite = tiers[index.Level - 1]; //Level

                    partyCharacterSlots[i].GetComponentsInChildren<SpriteRenderer>()[5].color = Color.white;
                }
            }

            i++;
        }
    }

    void FixOrder()
    {
        // Appends rather than replaces, so heroList must be empty before this runs or every board
        // index shifts. The order 4, 0, 3, 2, 1 is the same mapping as
        // HeroListIndexToPartyDataIndex.
        heroList.Add(PartyData.Instance.HeroesRework[4]);
        heroList.Add(PartyData.Instance.HeroesRework[0]);
        heroList.Add(PartyData.Instance.HeroesRework[3]);
        heroList.Add(PartyData.Instance.HeroesRework[2]);
        heroList.Add(PartyData.Instance.HeroesRework[1]);
    }

    //This function, HeroListIndexToPartyDataIndex and PartyDataIndexToHeroListIndex are to compensate for the hierachy of positions on the board
    int HeroListIndexToPartyDataIndex(int _value)
    {
        int index = _value;
        // Indexes outside 0 to 4 fall through unchanged. Example: board slot 0 holds party hero 4,
        // and slot 4 holds party hero 1.
        switch (_value)
        {
            case 0:
                index = 4;
                break;
            case 1:
                index = 0;
                break;
            case 2:
                index = 3;
                break;
            case 3:
                index = 2;
                break;
            case 4:
                index = 1;
                break;
        }

        return index;
    }

    int PartyDataIndexToHeroListIndex(int _value)
    {
        int index = _value;
        // Inverse of HeroListIndexToPartyDataIndex: party 4 maps back to slot 0 and party 0 back
        // to slot 1, so converting one way and then the other returns the starting index.
        switch (_value)
        {
            case 0:
                index = 1;
                break;
            case 1:
                index = 4;
                break;
            case 2:
                index = 3;
                break;
            case 3:
                index = 2;
                break;
            case 4:
                index = 0;
                break;
        }

        return index;
    }

    void OverrideNodeInfo()
    {
        // The order matters: FixOrder fills heroList, LoadPartyData draws it on the board, and
        // LoadNodeData reads it to build the options.
        FixOrder();
        LoadPartyData();
        LoadNodeData();

        nodeNameContainer.text = new ColoredText(LeanLocalization.GetTranslationText("InteractionTitle_" + nodeName), nodeColor);
        nodeSublineContainer.color = nodeColor;
        // Localized text carries a literal backslash-n. Turning it into a real newline lets TMP
        // break the line.
        nodeDescriptionToShow = nodeDescription.Replace("\\n", "\n");
        forceRestartText = true;
        StartCoroutine(ShowText());

        int i = 0;
        Selectable first = null;
        Selectable previous = null;
        foreach (string option in nodeOptions)
        {
            // An option is offered only when it has text and its board slot holds a hero.
            if (option != "" && heroList[i])
            {
                nodeOptionContainers[i].SetActive(true);
                nodeOptionContainers[i].GetComponentInChildren<TMP_Text>().text = option;

                previous = nodeOptionContainers[i].GetComponent<Selectable>();
                if (!first)
                { first = previous; }
            }
            else
            {
                nodeOptionContainers[i].SetActive(false);

                //Char highlights not in the options get skipped over in the navigation
                if (previous)
                {
                    // Splices a hidden container out of the down/up chain. The last visible option
                    // now points down to wherever the hidden one pointed, and that target points
                    // back up to it. With 0 and 2 shown and 1 hidden, 0 goes down to 2 and 2 goes
                    // up to 0. Two hidden in a row are handled by repeating this from the same
                    // previous option.
                    var cur = nodeOptionContainers[i].GetComponent<Selectable>();

                    // Navigation is a struct, so it is copied, edited and assigned back. Editing
                    // the returned copy alone would change nothing.
                    var nav = previous.navigation;
                    nav.selectOnDown = cur.navigation.selectOnDown;
                    previous.navigation = nav;

                    if (cur.navigation.selectOnDown)
                    {
                        nav = cur.navigation.selectOnDown.navigation;
                        nav.selectOnUp = previous;
                        cur.navigation.selectOnDown.navigation = nav;
                    }
                }
            }

            i++;
        }
        // On first load selectedOption is still 0, so slot 0 is styled as the chosen option.
        ChangeOption(selectedOption);
    }

    //This functions creates the text display animation, do not touch
    IEnumerator ShowText()
    {
        // Only one typing loop runs at a time. Callers restart the running one through
        // forceRestartText.
        if (showingText)
        { yield break; }

        int i = 0;
        string currentChar = "";
        bool showColor = false;
        showingText = true;
        nodeDescriptionContainer.text = "";
        skipText = false;

        // nodeDescriptionToShow is read on every pass, so a restart picks up text that was
        // replaced after this coroutine began.
        while (i < nodeDescriptionToShow.Length)
        {
            //Color stuff, get each color symbol as an entire string
            //After doing so, skip over the the next few characters as they're part of that symbol, add what we stored
            //(check if the default color has been changed)
            {
                // Reset on every step, so the closing tag below is only added on the step that
                // revealed an opening color tag.
                showColor = false;
                currentChar = "";

                //start of the color symbol
                if (nodeDescriptionToShow[i] == '<')
                {
                    //Gets the whole color tag as a string instead of seperate characters
                    do
                    {
                        // Collects characters up to and including the next '>' so a tag is
                        // revealed whole and TMP never shows half a tag. Afterwards i sits one
                        // past the '>'.
                        currentChar += nodeDescriptionToShow[i];
                        i++;
                    }
                    while (i < nodeDescriptionToShow.Length && nodeDescriptionToShow[i - 1] != '>');

                    if (currentChar.StartsWith("<color="))
                    { showColor = true; }

                    if (currentChar.StartsWith("</color>"))
                    { showColor = false; }
                }
            }

            // Each '-' found at i moves i two characters forward instead of one, so dashes are
            // passed over without a delay of their own.
            while (i < nodeDescriptionToShow.Length && nodeDescriptionToShow[i] == '-')
            {
                i += 2;
            }

            // Shows everything before index i. When i has just passed a tag, the whole tag is
            // included.
            nodeDescriptionContainer.text = nodeDescriptionToShow.Substring(0, i);
            if (showColor)
            {
                //Need this or else the rest of the text will be colored too
                nodeDescriptionContainer.text += "</color>";
            }

            //Just to make skipping possible without breaking the game
            if (skipText == false)
            {
                // 0.02 seconds per step, roughly fifty characters a second for plain text.
                yield return new WaitForSeconds(0.02f);
            }
            i++;

            //If we picked an option, force this to skip so the reward shows immediately
            if (forceRestartText)
            {
                // A restart clears the position and the displayed text. The loop then types from
                // the start with whatever nodeDescriptionToShow now holds.
                forceRestartText = false;
                i = 0;
                currentChar = "";
                showColor = false;
                nodeDescriptionContainer.text = "";
            }
        }
        // Sets the full string at the end, so the final display never keeps the temporary closing
        // tag added above.
        nodeDescriptionContainer.text = nodeDescriptionToShow;
        // Cleared last, so a new ShowText can start.
        showingText = false;
    }

    public void InteractionOptionSelected() //used in Unity events for clicking a visible button
    {
        // pickedAnOption is shared with OpenChest, so only one of them can ever grant a reward for
        // this node.
        if (pickedAnOption)
        {
            return;
        }

        pickedAnOption = true;

        //Make character decal of not choice not white
        int i = 0;
        // Renderers 3 and 5 are the ones LoadPartyData fills. Only the chosen slot keeps them
        // white and the rest are dimmed.
        foreach (GameObject index in partyCharacterSlots)
        {
            if (i == selectedOption)
            {
                //Force the color to white or else my grey color trick for the non-heroes breaks it
                index.GetComponentsInChildren<SpriteRenderer>()[3].color = Color.white;
                index.GetComponentsInChildren<SpriteRenderer>()[5].color = Color.white;
            }
            else
            {
                index.GetComponentsInChildren<SpriteRenderer>()[3].color = deactivatedHeroColor;
                index.GetComponentsInChildren<SpriteRenderer>()[5].color = deactivatedHeroColor;
            }

            i++;
        }

        //Hide options that need to be hidden
        foreach (GameObject index in listToHide)
        {
            index.SetActive(false);
        }

        //Show loot and receieved info
        foreach (GameObject index in listToShow)
        {
            index.SetActive(true);
        }

        //Swap the chest sprite
        if (spriteToChange)
        {
            spriteToChange.sprite = spriteOnOpen;
        }

        SoundManager.Play(chestOpenSound, AudioVolumes.ShopVolume);

        // Swaps in the chosen slot's result text and restarts the typing with it.
        nodeDescriptionToShow = nodeDescriptionResults[selectedOption].Replace("\\n", "\n");
        forceRestartText = true;
        StartCoroutine(ShowText());

        // Runs last, so rewards are given after the node has switched to its opened look.
        SetupLoot();
    }

    public void MoveToNextOption() //used in Unity events for navigating the choices in your keyboard/pad
    {
        int offset = 1;
        // Skips empty options, wrapping with modulo. With five options, selectedOption 1 and
        // options 2 and 3 empty, offset reaches 3 and the choice becomes 4. From 4, with option 0
        // filled, (4 + 1) % 5 gives 0. The offset < 5 cap ends the search after the other four
        // slots are tried.
        while (nodeOptions[(selectedOption + offset) % nodeOptions.Count] == "" && offset < 5)
        {
            offset++;
        }

        selectedOption = (selectedOption + offset) % nodeOptions.Count;
        ChangeOption(selectedOption % nodeOptions.Count);
    }

    public void ChangeOption(int _index) //used in Unity events to select a choice
    {
        //Effectively a null check
        if (nodeOptionContainers[_index])
        {
            //Disable colors and change the text on all of the others
            foreach (GameObject index in nodeOptionContainers)
            {
                index.GetComponentsInChildren<Image>()[0].enabled = false; //Outline
                index.GetComponentsInChildren<Image>()[3].enabled = false; //Ex

                // The branch tests the chosen option, not each container, so every container gets
                // the same styling here. The chosen container is then restyled below.
                if (nodeOptions[_index] != "")
                {
                    index.GetComponent<Image>().enabled = false; //Main bg
                    index.GetComponentsInChildren<Image>()[2].enabled = true; //Option number bg
                    index.GetComponentInChildren<TMP_Text>().color = deactivatedTextColor;
                }
                else
                {
                    index.GetComponent<Image>().enabled = false; //Main bg
                    index.GetComponentsInChildren<Image>()[2].enabled = false; //Option number bg
                    index.GetComponentInChildren<TMP_Text>().text = "";
                }
            }

            //Enable and color for the chosen option
            nodeOptionContainers[_index].GetComponent<Image>().enabled = true; //Main bg
            nodeOptionContainers[_index].GetComponentsInChildren<Image>()[2].enabled = false; //Option number bg
            nodeOptionContainers[_index].GetComponentsInChildren<Image>()[3].enabled = true; //Ex
            nodeOptionContainers[_index].GetComponentInChildren<TMP_Text>().color = Color.white;

            //Remember which item is chosen
            selectedOption = _index;

            // Keeps the board highlight on the same index as the chosen option.
            HighlightCharacterOfOption(_index);
        }
    }

    void HighlightCharacterOfOption(int _index)
    {
        //Disable everything black
        foreach (GameObject index in partyCharacterSlots)
        {
            index.GetComponentsInChildren<SpriteRenderer>()[1].enabled = false; //Green Img
            index.GetComponentsInChildren<SpriteRenderer>()[4].enabled = false; //Icon Img
            index.GetComponentsInChildren<SpriteRenderer>()[5].color = deactivatedTextColor;
        }

        // Bounds and null check: an index past the board clears every highlight and lights none.
        if (partyCharacterSlots.Count > _index && partyCharacterSlots[_index])
        {
            partyCharacterSlots[_index].GetComponentsInChildren<SpriteRenderer>()[1].enabled = true; //Green Img
            partyCharacterSlots[_index].GetComponentsInChildren<SpriteRenderer>()[4].enabled = true; //Icon Img
            partyCharacterSlots[_index].GetComponentsInChildren<SpriteRenderer>()[5].color = Color.white;
        }
    }

    public void OpenChest() //Used when testing in editor
    {
        // In the tutorial, opening waits until TutorialManager has no text showing.
        if (WickedSaveManager.CurrentGameMode == "Tutorial" &&
            TutorialManager.Instance != null && TutorialManager.Instance.HasTextShowing())
        {
            return;
        }

        if (pickedAnOption)
        {
            return;
        }

        pickedAnOption = true;

        //Hide options that need to be hidden
        foreach (GameObject index in listToHide)
        {
            index.SetActive(false);
        }

        //Show loot and receieved info
        foreach (GameObject index in listToShow)
        {
            index.SetActive(true);
        }

        //Swap the chest sprite
        if (spriteToChange)
        {
            spriteToChange.sprite = spriteOnOpen;
            // Unlike InteractionOptionSelected, the sound plays only when there is a sprite to
            // swap, and the description is not retyped.
            SoundManager.Play(chestOpenSound, AudioVolumes.ShopVolume);
        }

        SetupLoot();
    }

    public void SetupLoot()
    {
        HelperExtras.Shake(1f, 1, .2f);
        // Normal runs give the chosen trigger's rewards. The tutorial gives a fixed reward when
        // node data was loaded, and otherwise shows the tutorial chest visual.
        if (!(WickedSaveManager.CurrentGameMode == "Tutorial"))
        {
            GiveLootFromSelected();
        }
        else
        {
            if (performLoadExternalInfo)
            {
                TutorialReward();
            }
            else
            {
                TutorialChest();
            }
        }

        // Completed and saved after the rewards, so the save already holds the gold, tokens, items
        // and party changes just granted.
        MapProgress.Instance.CompleteNode();
        WickedSaveManager.Instance.SaveAll();
    }

    void GiveLootFromSelected()
    {
        // The trigger matched to the chosen slot in LoadNodeData. Its rewards are applied in list
        // order, and each one that shows a visual takes the next loot position.
        var selTrigger = selectedTriggers[selectedOption];
        for (int i = 0; i < selTrigger.Rewards.Count; i++)
        {
            var reward = selTrigger.Rewards[i];
            switch (reward.Type)
            {
                case InteractionNodeRewardType.Gold:
                    {
                        GetGold(reward.Value);
                        break;
                    }
                case InteractionNodeRewardType.GoldLoss:
                    {
                        // GoldLoss reuses GetGold with a negated value, so both the shown income
                        // and the gold change are negative.
                        GetGold(-reward.Value);
                        break;
                    }
                case InteractionNodeRewardType.GoldPool:
                    {
                        int min = reward.ValueRange.SafeIndex(0);
                        // Integer Random.Range excludes its max, so the +1 makes the upper bound
                        // reachable. Bounds 5 and 10 become Random.Range(5, 11), giving 5 to 10.
                        int max = reward.ValueRange.SafeIndex() + 1;

                        GetGold(Random.Range(min, max));
                        break;
                    }
                case InteractionNodeRewardType.Token:
                    {
                        GetToken(reward.Value, reward.TokenType);
                        break;
                    }
                case InteractionNodeRewardType.Item:
                    {
                        GetItem(reward.ItemData);
                        break;
                    }
                case InteractionNodeRewardType.ItemRarity:
                    {
                        // A random item of the reward's rarity. If none comes back, GetItem grants
                        // nothing.
                        GetItem(ItemManager.Instance.GetRandomOfTier(reward.ItemRarity));
                        break;
                    }
                case InteractionNodeRewardType.ItemRefined:
                    {
                        GetItemRefined(reward.ItemData, reward.Value);
                        break;
                    }
                case InteractionNodeRewardType.ItemWithLevel:
                    {
                        GetItemLevel(reward.ItemDataRange);
                        break;
                    }
                case InteractionNodeRewardType.HeroRemove:
                    {
                        HeroRemove(reward.Target);
                        break;
                    }
                case InteractionNodeRewardType.HeroGetTokens:
                    {
                        HeroTokens(reward.Target);
                        break;
                    }
                case InteractionNodeRewardType.HeroDuplicate:
                    {
                        HeroDuplicate();
                        break;
                    }
            }
        }
    }

    void GetToken(int amount, string tokenType)
    {
        var data = SynergyManager.Instance.GetSynergyByID(tokenType);
        if (data == null)
        { print("tokenType " + tokenType); }
        // Tokens are added before the loot position check, so a missing position only skips the
        // visual, not the reward.
        ShopData.Instance.AddTokens((data, amount));

        //Setup the visual
        GameObject position = GetNextLootPosition();
        if (!position)
        { return; }

        GameObject index = Instantiate(tokenIncomePrefab, position.transform.position, Quaternion.identity);
        EndCombatHudTokenIncome goldObject = index.GetComponent<EndCombatHudTokenIncome>();
        goldObject.gameObject.transform.SetParent(position.transform);
        goldObject.gameObject.transform.localScale = new Vector3(1, 1, 1);

        goldObject.SetSpriteColor(data.Color);
        goldObject.SwapTokenSprite(data.Sprite);
        goldObject.SetTokenName(data.Name);
        // The total is read back from ShopData after adding, at the index ShopTokenPanel gives
        // this synergy, so it already includes amount.
        goldObject.SetTokenTotal(ShopData.Instance.GetTokens()[(ShopTokenPanel.Instance.FindTokenDisplayIndex(data))].Item2);

        //Make the sprite bigger for the intro sequence
        goldObject.SetSpriteScale(1.5f);

        goldObject.SetTokenIncome(amount);
    }

    void GetGold(int value)
    {
        //Setup the visual
        GameObject position = GetNextLootPosition();
        EndCombatHudGoldIncome goldObject = Instantiate(goldIncomePrefab, position.transform.position, Quaternion.identity).GetComponent<EndCombatHudGoldIncome>();
        goldObject.gameObject.transform.SetParent(position.transform); //Has to be under a canvas obj
        goldObject.gameObject.transform.localScale = new Vector3(1, 1, 1);

        //Setting the coin icon/description
        goldObject.SetSource(LeanLocalization.GetTranslationText("Level Gold"));
        goldObject.SetGold(value);

        //Giving actual gold
        ShopData.Instance.ChangeGold(value, false);

        // Read after ChangeGold, so the total shown already includes value.
        goldObject.SetGoldTotal(ShopData.Instance.Gold);
    }

    void GetItem(ItemData itemData)
    {
        if (!itemData)
        {
            return;
        }

        // Instantiate makes a new copy under the bag's item holder, so the granted item is a
        // separate instance from the ItemData passed in.
        var item = Instantiate(itemData, BagData.Instance.ItemHolder);
        AchievementManager.OnInteractionItem?.Invoke(item); //Achievement event
        AddItemToBag(item);
    }

    void GetItemRefined(ItemData itemData, int refineValue)
    {
        var item = Instantiate(itemData, BagData.Instance.ItemHolder);
        if (item.TryGetComponent<RefineController>(out var refineController))
        {
            // Raises the copy's refine level once per point: refineValue 2 calls
            // IncreaseRefineLevelOnly twice, and 0 or less not at all. Items without a
            // RefineController are given unrefined.
            for (int i = 0; i < refineValue; i++)
            {
                refineController?.IncreaseRefineLevelOnly(false);
            }
        }

        AchievementManager.OnInteractionItem?.Invoke(item); //Achievement event
        AddItemToBag(item);
    }

    void GetItemLevel(List<ItemData> itemDatas)
    {
        // Level runs 1 to 5, so a level 3 hero picks element 2 of the reward's item list through
        // SafeIndex.
        var level = heroList[selectedOption].Level - 1; //0-4 index for level 1-5

        GetItem(itemDatas.SafeIndex(level));
    }

    void HeroRemove(InteractionNodeRewardTarget target)
    {
        // Self acts on the chosen slot, and any other target acts on the slot GetOppositeIndex
        // pairs with it. -1 means slot 0 was chosen, which has no opposite, and nothing happens.
        int index = target == InteractionNodeRewardTarget.Self ?
            selectedOption : GetOppositeIndex();
        if (index == -1)
        { return; }

        if (!heroList[index])
        { return; }

        // PartyData works in party order, so the board index is converted first. Only the board
        // visuals are changed here.
        PartyData.Instance.RemoveHeroFromParty(HeroListIndexToPartyDataIndex(index));

        //Just turn off the visiuals, everthing else gets resolved above in the Manager script
        partyCharacterSlots[index].GetComponentsInChildren<SpriteRenderer>()[2].enabled = false; //Hero Profile BG
        partyCharacterSlots[index].GetComponentsInChildren<SpriteRenderer>()[4].enabled = false; //Hero Sprite
        partyCharacterSlots[index].GetComponentsInChildren<SpriteRenderer>()[4].color = deactivatedTextColor;
    }

    void HeroTokens(InteractionNodeRewardTarget target)
    {
        int index = target == InteractionNodeRewardTarget.Self ?
            selectedOption : GetOppositeIndex();
        if (index == -1)
        { return; }

        HeroDataRework hero = heroList[index];

        if (!hero)
        { return; }

        foreach (SynergyData synergy in hero.HeroSynergies)
        {
            // Two tokens per level for each synergy: a level 3 hero with two synergies gets 6 of
            // each, in two GetToken calls that each take a loot position.
            GetToken(hero.Level * 2, synergy.ID);
        }
    }

    void HeroDuplicate()
    {
        // Copies the hero in the chosen slot. If the party is full, HeroAdd gives that hero's
        // tokens instead.
        HeroDataRework hero = heroList[selectedOption];

        if (!hero)
        { return; }

        HeroAdd(hero);
    }

    HeroDataRework HeroAdd(HeroDataRework selectedHero)
    {
        int emptyHeroPosition = PartyData.Instance.GetEmptyHeroPosition();
        // When the party is full, the reward becomes HeroTokens for the chosen slot, and null is
        // returned with no hero visual.
        if (emptyHeroPosition == -1)
        {
            HeroTokens(InteractionNodeRewardTarget.Self);
            return null;
        }

        // Instantiate makes a new copy, so the party holds a hero separate from the one passed in.
        HeroDataRework newHero = Instantiate(selectedHero);
        PartyData.Instance.AddHeroToParty(newHero);
        newHero.Level = newHero.Level; //Force status refresh

        //Setup Visual
        GameObject position = GetNextLootPosition();
        EndCombatHudHeroIncome heroObject = Instantiate(heroIncomePrefab, position.transform.position, Quaternion.identity).GetComponent<EndCombatHudHeroIncome>();
        heroObject.gameObject.transform.SetParent(position.transform); //Has to be under a canvas obj
        heroObject.gameObject.transform.localScale = new Vector3(1, 1, 1);

        //Setting the info for the node
        heroObject.SetHeroName(LeanLocalization.GetTranslationText(newHero.Name.ToLower().Replace(" ", "")));
        heroObject.SwapHeroSprite(newHero.Sprite);
        heroObject.SetHeroLevel(newHero.Level.ToString());

        //Swapping the sprites of the Hero and Tier text item on the game board placements
        var heroIndex = PartyDataIndexToHeroListIndex(emptyHeroPosition);

        // GetEmptyHeroPosition gave a party index, and it was converted above to the board slot
        // whose sprites are updated here.
        partyCharacterSlots[heroIndex].GetComponentsInChildren<SpriteRenderer>()[2].sprite = newHero.Sprite; //Hero Profile
        partyCharacterSlots[heroIndex].GetComponentsInChildren<SpriteRenderer>()[4].sprite = tiers[newHero.Level - 1]; //Hero Sprite
        partyCharacterSlots[heroIndex].GetComponentsInChildren<SpriteRenderer>()[4].color = deactivatedHeroColor;

        return newHero;
    }

    int GetOppositeIndex()
    {
        //2-3 are flipped from the other 2, in the list
        int index;
        // Pairs slot 1 with 3 and slot 2 with 4. Slot 0 and any other value give -1, which callers
        // treat as no target.
        switch (selectedOption)
        {
            case 4:
                index = 2;
                break;
            case 2:
                index = 4;
                break;
            case 1:
                index = 3;
                break;
            case 3:
                index = 1;
                break;
            default:
                index = -1;
                break;
        }

        return index;
    }

    void AddItemToBag(ItemData _item)
    {
        // When the bag refuses the item, no visual is shown and no loot position is used.
        if (BagData.Instance.SendItemToBag(_item) == false)
        {
            //No space
            return;
        }

        string _itemRarity = _item.Rarity;

        //Show rewarded item
        GameObject position = GetNextLootPosition();
        EndCombatHudItemIncome itemObject = Instantiate(itemIncomePrefab, position.transform.position, Quaternion.identity).GetComponent<EndCombatHudItemIncome>();
        itemObject.gameObject.transform.SetParent(position.transform); //Has to be under a canvas obj
        itemObject.gameObject.transform.localScale = new Vector3(1, 1, 1);

        // Hex color for the rarity: '#' followed by six RGB hex digits.
        itemObject.colorCode = "#" + ColorUtility.ToHtmlStringRGB(ItemManager.Instance.RarityStringToColor(_itemRarity));

        //Setting the coin icon/description
        itemObject.SetItemData(_item);
        string str = "";
        // Refine suffix: refine 2 shows the name followed by " +2", and 0 adds nothing.
        if (_item.Refine > 0)
        {
            str = " +" + _item.Refine.ToString();
        }
        itemObject.SetName(LeanLocalization.GetTranslationText("itemTitle_" + _item.Name) + str);
        itemObject.SwapItemSprite(_item.Sprite, ItemManager.Instance.RarityStringToSpriteBorder(_itemRarity));
    }

    void TutorialReward()
    {
        //King can't be consumed, so there should always be something to find here
        var hero = PartyData.Instance.GetAllHeroes()
            .Where(x => x != null && x.ID != "king")
            .FirstOrDefault();

        if (hero == null)
        {
            // When there is no non-king hero, a hoplite is added so there is a synergy to give
            // tokens for.
            hero = HeroAdd(HeroDataManager.Instance.GetHeroByID("hoplite"));
        }

        // Fixed tutorial reward of 10 gold and 4 tokens of the hero's first synergy, each with its
        // own loot position.
        GetGold(10);
        GetToken(4, hero.HeroSynergies[0].ID);
    }

    void TutorialChest()
    {
        //Setup the visual
        GameObject position = GetNextLootPosition();

        if (!position)
        { return; }

        // Reuses the token income prefab as a display. It shows the tutorial sprite and the
        // TutorialEndLove text key, and its total is the value returned when the tutorial-runs
        // counter is incremented.
        GameObject index = Instantiate(tokenIncomePrefab, position.transform.position, Quaternion.identity);
        EndCombatHudTokenIncome tutObject = index.GetComponent<EndCombatHudTokenIncome>();
        tutObject.gameObject.transform.SetParent(position.transform);
        tutObject.gameObject.transform.localScale = new Vector3(1, 1, 1);

        tutObject.SwapTokenSprite(tutorialSprite);
        tutObject.SetSpriteColor(Color.white);
        tutObject.SetSpriteScale(1.5f);

        tutObject.OverrideText("TutorialEndLove");
        tutObject.SetTokenTotal(FunStuffProgression.IncrementCounter(FunStuffCounterTypes.TutorialRuns));
    }
}
