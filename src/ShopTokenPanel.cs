/*
 * Shows the player's shop tokens as one instantiated display per token type and wires them for
 * controller navigation. Each RefreshTokens call rebuilds all children from ShopData, links the
 * displays left to right and registers numbered navigation tags. Those tags link up to the
 * configured outside tags, and the outside tags link down to them. Enabled panels stack in a
 * static list, so Instance returns the most recent one. A coroutine checks the token total at each
 * frame end and raises a notification when it grows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopTokenPanel : MonoBehaviour
{
    private static readonly List<ShopTokenPanel> _instances = new List<ShopTokenPanel>();

    [SerializeField]
    private ShopTokenDisplay tokenDisplayPrefab;

    [SerializeField]
    private List<string> navigationTagsOut = new List<string>();

    private readonly List<GameObject> tokenDisplaysRef = new List<GameObject>();

    private int TokenPrevious;
    private int TotalTokens;

    private static ShopTokenPanel lastEnabled;

    /// <summary>
    /// The newest enabled panel wins. When no panel is enabled, this falls back to the last one
    /// that was enabled, even though it is now disabled, or to null once that object is destroyed.
    /// </summary>
    public static ShopTokenPanel Instance => _instances.Count > 0 ? _instances[_instances.Count - 1] : (lastEnabled ? lastEnabled : null);

    private GameObject firstCreated;

    /// <summary>
    /// Children placed in the scene are hidden until RefreshTokens replaces them with real
    /// displays.
    /// </summary>
    private void Awake()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
    }


    private void OnEnable()
    {
        _instances.Add(this);
        lastEnabled = this;
        // Assumes ShopData.Instance exists whenever the panel is enabled. Each token change
        // triggers a full rebuild.
        ShopData.Instance.OnTokensChange += RefreshTokens;
    }

    private void OnDisable()
    {
        _instances.Remove(this);
        ShopData.Instance.OnTokensChange -= RefreshTokens;
    }


    private void Start()
    {
        // A large starting value keeps the first check in CheckTokenChanged from counting the
        // initial tokens as a gain.
        TokenPrevious = 99999;
        RefreshTokens();

        StartCoroutine(CheckTokenChanged());
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    private IEnumerator CheckTokenChanged()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();
            // Only an increase raises the alert. Going from 3 to 5 tokens raises it once, while
            // going from 5 to 2 just records 2 as the new baseline.
            if (TokenPrevious < TotalTokens && Game.Notifications.NotificationAlertManager.instance != null)
            {
                Game.Notifications.NotificationAlertManager.instance.RaiseTokenChanged();
            }

            TokenPrevious = TotalTokens;
        }
    }

    public int TokenDisplayCount => tokenDisplaysRef.Count;
    public GameObject GetFirstDisplay()
    {
        return tokenDisplaysRef.Count > 0 ? tokenDisplaysRef[0] : null;
    }

    public void RefreshTokens()
    {
        List<string> tags = new List<string>();

        foreach (Transform child in transform)
        {
            // Destroy is deferred to the end of the frame, so old children still exist while new
            // ones are added. tokenDisplaysRef, not the child list, holds only the new displays.
            Destroy(child.gameObject);
        }

        TotalTokens = 0;
        tokenDisplaysRef.Clear();

        Selectable lastSelect = null;
        firstCreated = null;
        int count = 0;
        // Each pair gives a synergy and its token count. count is the display position used for
        // tags, and _count is the number of tokens of that type.
        foreach ((SynergyData synergyData, int _count) in ShopData.Instance.GetTokens())
        {
            ShopTokenDisplay tokenDisplay = Instantiate(tokenDisplayPrefab, transform);
            tokenDisplay.SetUp(synergyData, _count);
            tokenDisplaysRef.Add(tokenDisplay.gameObject);
            Selectable currentSelect = tokenDisplay.GetComponent<Selectable>();
            // Chains each display to the previous one horizontally. The first display has no
            // predecessor, so ConnectSelectables skips it.
            ConnectSelectables(lastSelect, currentSelect);
            lastSelect = currentSelect;

            // Tags are numbered by position, so every rebuild produces the same names:
            // ShopTokenPanelTag0, ShopTokenPanelTag1 and so on.
            string tag = $"ShopTokenPanelTag{count}";
            count++;
            tags.Add(tag);

            // When the navigation manager is absent, only the direct Selectable links are set.
            TagButtonDynamicNavigationManager.Instance?.CreateNewTag(tag, tokenDisplay.gameObject);
            TagButtonDynamicNavigationManager.Instance?.RegisterNewTagConnection(new TagButtonEntry(tag, null)
            {
                UpNavigation = new List<string>(navigationTagsOut),
            });


            TotalTokens += _count;
            if (firstCreated == null)
            {
                firstCreated = tokenDisplay.gameObject;
            }
        }


        // With no tokens, no down-links are registered for the outside tags.
        if (tags.IsEmpty())
        {
            return;
        }
        // Each outside tag navigates down to every token tag, which mirrors the up-links set per
        // display above.
        foreach (string tag in navigationTagsOut)
        {
            TagButtonDynamicNavigationManager.Instance?.RegisterNewTagConnection(new TagButtonEntry(tag, null)
            {
                DownNavigation = new List<string>(tags),
            });
        }
    }

    public void SelectFirstFromList()
    {
        if (firstCreated != null)
        {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(firstCreated);

        }
    }

    private void ConnectSelectables(Selectable last, Selectable current)
    {
        if (!last || !current)
        {
            return;
        }

        // Navigation is a struct, so it is copied, edited and assigned back. Editing the
        // property's value in place would not take effect.
        Navigation lastNavigation = last.navigation;
        Navigation currentNavigation = current.navigation;
        lastNavigation.selectOnRight = current;
        currentNavigation.selectOnLeft = last;
        last.navigation = lastNavigation;
        current.navigation = currentNavigation;
    }

    public int FindTokenDisplayIndex(SynergyData _target)
    {
        // The index comes from ShopData's current list, which matches the display order only if
        // the panel has refreshed since the last change. Returns -1 when the synergy is absent.
        return ShopData.Instance.GetTokens().FindIndex(a => a.Item1 == _target);
    }

    public GameObject GetTokenDisplayInIndex(int _index)
    {
        if (tokenDisplaysRef == null)
        {
            return null;
        }

        // Out-of-range indexes, including -1 from FindTokenDisplayIndex, return null.
        return _index >= 0 && _index < tokenDisplaysRef.Count ? tokenDisplaysRef[_index] : null;
    }

    /// <summary>
    /// Gets the ShopTokenDisplay component from the spawned token matching the given SynergyData.
    /// </summary>
    /// <param name="synergy">The synergy you want to get.</param>
    /// <returns>The ShopTokenDisplay component attached to the instantiated token that contains the given SynergyData, or null if not found.</returns>
    public ShopTokenDisplay GetTokenDisplay(SynergyData synergy)
    {
        foreach (GameObject displayObject in tokenDisplaysRef)
        {
            // Destroyed display objects compare as false and are skipped.
            if (displayObject && displayObject.TryGetComponent(out ShopTokenDisplay display) && display.Data == synergy)
            {
                return display;
            }
        }

        return null;
    }

    public GameObject GetTopMost()
    {
        return tokenDisplaysRef.Count > 0 ? tokenDisplaysRef[0] : null;
    }
}
