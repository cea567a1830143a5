/*
 * Keeps a scene-wide registry mapping string keys to buttons and to the keys of their up, down,
 * left and right neighbours, plus the list of keys currently enabled. Other code reaches it
 * through the static Instance, toggles keys with EnableTag and DisableTag, and listens to
 * OnTagChanges, which CallUpdate raises once per pending coroutine however many changes arrive
 * first. Inspector buttons fill the serialized tagButtons dictionary by scanning navigation setter
 * components, giving each selectable a key and turning selectable links into key links.
 * TagButtonEntry holds one key's links; DynamicSelectionAux holds one selectable's links before
 * they become keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The negative order runs this Awake ahead of default-order scripts, so Instance is already
/// assigned when their Awake looks it up.
/// </summary>
[DefaultExecutionOrder(-100)]
public class TagButtonDynamicNavigationManager : SerializedMonoBehaviour
{
    #region Variables
    
    public event Action<string> OnTagEnable;
    public event Action<string> OnTagDisable;
    public event Action OnTagChanges;

    /// <summary>
    /// Key to entry; serialized so the links built by the inspector buttons persist with the scene.
    /// </summary>
    [SerializeField]
    private Dictionary<string, TagButtonEntry> tagButtons = new Dictionary<string, TagButtonEntry>();
    public static TagButtonDynamicNavigationManager Instance;

    /// <summary>
    /// Kept free of duplicates by EnableTag; order is the order keys were enabled.
    /// </summary>
    private List<string> currentEnabledTags = new List<string>();

    #endregion

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    private void OnDisable()
    {
        // Unity stops coroutines on disable, so a pending notification will not clear the field.
        updateListsCoroutine = null;
    }


    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for an unregistered key; call
    /// IsKeyRegistered first when unsure.
    /// </summary>
    public TagButtonEntry GetEntryData(string key)
    {
        return tagButtons[key];
    }

    public Selectable GetEntrySelectable(string key)
    {
        return tagButtons[key].NavigatorRef.GetSelectable();
    }

    public bool IsKeyRegistered(string key)
    {
        return tagButtons.ContainsKey(key);
    }

    public void EnableTag(string tagKey)
    {
        // StartCoroutine cannot run on an inactive GameObject, so changes are dropped entirely
        // rather than recorded without a notification.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (currentEnabledTags.Contains(tagKey))
        {
            return;
        }
        
        currentEnabledTags.Add(tagKey);
        CallUpdate();
    }

    public void DisableTag(string tagKey)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // CallUpdate still runs when the key was not in the list, so listeners may get a change
        // event with nothing changed.
        currentEnabledTags.Remove(tagKey);
        CallUpdate();
    }

    /// <summary>
    /// Adds a TagButtonDynamicNavigation to target if it lacks one and stamps it with tagKey. An
    /// existing entry keeps its navigation lists and only has NavigatorRef repointed, so
    /// re-creating a key never loses its links; otherwise a fresh entry with empty lists is stored.
    /// </summary>
    public TagButtonEntry CreateNewTag(string tagKey, GameObject target)
    {
        if (!target.TryGetComponent(out TagButtonDynamicNavigation tagButtonDynamicNav))
            tagButtonDynamicNav = target.AddComponent<TagButtonDynamicNavigation>();

        tagButtonDynamicNav.ButtonKey = tagKey;

        if (tagButtons.TryGetValue(tagKey, out TagButtonEntry value))
        {
            tagButtons[tagKey].NavigatorRef = tagButtonDynamicNav;
        }
        else
        {
            tagButtons[tagKey] = new TagButtonEntry(tagKey, tagButtonDynamicNav);
        }

        return tagButtons[tagKey];
    }
    
    /// <summary>
    /// Merges the given entry's direction lists into the registered entry with the same key,
    /// skipping keys already present. An unknown key is ignored and no change event is scheduled.
    /// </summary>
    public void RegisterNewTagConnection(TagButtonEntry tagButtonEntry)
    {
        var tagKey = tagButtonEntry.TagKey;

        if (!tagButtons.TryGetValue(tagKey, out TagButtonEntry targetList))
            return;

        targetList.Add(tagButtonEntry);
        CallUpdate();
    }


    /// <summary>
    /// Non-null while a notification is pending; this is what collapses several changes into one
    /// OnTagChanges call.
    /// </summary>
    private Coroutine updateListsCoroutine;

    /// <summary>
    /// Example: EnableTag("A") then DisableTag("B") in the same frame start only one coroutine, and
    /// listeners see a single OnTagChanges reflecting both.
    /// </summary>
    private void CallUpdate()
    {
        if (updateListsCoroutine == null)
        {
            updateListsCoroutine = StartCoroutine(
                WickedExtensions.WaitEndFrame(
                    () =>
                    {
                        // The finally clears the field even if a handler throws, otherwise no
                        // later change could ever schedule another notification.
                        try
                        {
                            OnTagChanges?.Invoke();
                        }
                        finally
                        {
                            updateListsCoroutine = null;
                        }
                    }
                )
            );
        }
    }

    [Button]
    private void PrintCurrentEnabledTags()
    {
        print(string.Join("\n", currentEnabledTags));
    }

    [Button]
    private void PrintConnections()
    {
        var resultList = new List<string>();

        foreach (var (entryKey, entry) in tagButtons)
        {
            var entryRef = entry.NavigatorRef;
            var upNav = entry.UpNavigation;
            var downNav = entry.DownNavigation;
            var leftNav = entry.LeftNavigation;
            var rightNav = entry.RightNavigation;

            // Throws NullReferenceException if an entry's NavigatorRef is null or destroyed;
            // ClearEmptyEntries removes such entries.
            string result = $"{entryKey}: ({entryRef.name})\n";
            // temp is reset per entry and only written inside a non-empty direction block, so an
            // entry with no links at all is left out of the printout.
            var temp = "";

            if (!upNav.IsEmpty())
            {
                temp = $"UpNavigation:\n";
                upNav.ForEach(x => temp += $"\t- {x}\n");
                result += temp;
            }

            if (!downNav.IsEmpty())
            {
                temp = $"DownNavigation:\n";
                downNav.ForEach(x => temp += $"\t- {x}\n");
                result += temp;
            }

            if (!leftNav.IsEmpty())
            {
                temp = $"LeftNavigation:\n";
                leftNav.ForEach(x => temp += $"\t- {x}\n");
                result += temp;
            }

            if (!rightNav.IsEmpty())
            {
                temp = $"RightNavigation:\n";
                rightNav.ForEach(x => temp += $"\t- {x}\n");
                result += temp;
            }

            if (temp != "")
                resultList.Add(result);
        }

        print(string.Join("\n\n", resultList));
    }

    /// <summary>
    /// Returns the live list, not a copy, so the caller sees later enables and disables and any
    /// change it makes alters the manager's state.
    /// </summary>
    public List<string> GetEnabledTags()
    {
        return currentEnabledTags;
    }
    
    /// <summary>
    /// Runs in three passes: gather the scene's links, give every selectable involved (sources and
    /// targets) a key, then copy each link into the source's entry as a key. Example: a setter on
    /// Play with Down target Options yields entries Play0 and Options0, and Play0.DownNavigation
    /// gains "Options0". Existing links are kept and duplicates are skipped, so running it again is
    /// harmless.
    /// </summary>
    [Button]
    private void AutoSortShit()
    {
        var transformDict = new Dictionary<Selectable, string>();
        // A set so a selectable that appears under several sources is keyed only once.
        var set = new HashSet<Selectable>();

        var currentConnections = FindAllConnections();

        //Setup all transforms
        foreach (var (_, dynamicSelectionAux) in currentConnections)
        {
            set.AddRange(dynamicSelectionAux.GetAll());
        }

        foreach (var selectable in set)
        {
            // Null and destroyed selectables were left out by FindAllConnections, so each one
            // here gets an entry.
            transformDict[selectable] = SubscribeNewSelectable(selectable).TagKey;
        }

        //Setup all connections
        foreach (var (selectable, dynamicSelectionAux) in currentConnections)
        {
            var entryKey = transformDict[selectable];
            // Safe to index: the previous pass registered every selectable in the set, including
            // this source.
            var entryData = tagButtons[entryKey];

            foreach (var a in dynamicSelectionAux.UpNavigation)
            {
                // Targets were added to the set through GetAll, so each one has a key here.
                var aKey = transformDict[a];

                if (!entryData.UpNavigation.Contains(aKey))
                    entryData.UpNavigation.Add(aKey);
            }

            foreach (var a in dynamicSelectionAux.DownNavigation)
            {
                var aKey = transformDict[a];

                if (!entryData.DownNavigation.Contains(aKey))
                    entryData.DownNavigation.Add(aKey);
            }

            foreach (var a in dynamicSelectionAux.LeftNavigation)
            {
                var aKey = transformDict[a];

                if (!entryData.LeftNavigation.Contains(aKey))
                    entryData.LeftNavigation.Add(aKey);
            }

            foreach (var a in dynamicSelectionAux.RightNavigation)
            {
                var aKey = transformDict[a];

                if (!entryData.RightNavigation.Contains(aKey))
                    entryData.RightNavigation.Add(aKey);
            }
        }
    }

    [Button]
    private Dictionary<Selectable, DynamicSelectionAux> FindAllConnections()
    {
        print("Start FindAllConnections");

        var currentConnections = new Dictionary<Selectable, DynamicSelectionAux>();

        foreach (var dynamicNavigationSetter in FindObjectsByType<DynamicNavigationSetter>(FindObjectsInactive.Include,
                     FindObjectsSortMode.None).OfType<DynamicNavigationSetter>())
        {
            var (selectable, navigationItems, navigationDirection) = dynamicNavigationSetter.GetData();

            // A setter with no target selectable is skipped; its options come without nulls.
            if (!selectable)
                continue;

            // First setter for this selectable creates the holder; later ones append to it.
            if (!currentConnections.TryGetValue(selectable, out DynamicSelectionAux dynamicSelectionAux))
            {
                currentConnections[selectable] = new DynamicSelectionAux();
                dynamicSelectionAux = currentConnections[selectable];

                dynamicSelectionAux.Selectable = selectable;
            }

            switch (navigationDirection)
            {
                case DynamicNavigationSetter.NavigationDirection.Up:
                    dynamicSelectionAux.UpNavigation.AddRange(navigationItems);
                    break;
                case DynamicNavigationSetter.NavigationDirection.Down:
                    dynamicSelectionAux.DownNavigation.AddRange(navigationItems);
                    break;
                case DynamicNavigationSetter.NavigationDirection.Left:
                    dynamicSelectionAux.LeftNavigation.AddRange(navigationItems);
                    break;
                case DynamicNavigationSetter.NavigationDirection.Right:
                    dynamicSelectionAux.RightNavigation.AddRange(navigationItems);
                    break;
            }
        }


        // Same grouping as above, but one multi setter applies the same targets and direction to
        // each of its selectables.
        foreach (var multiDynamicNavigationSetter in FindObjectsByType<MultiDynamicNavigationSetter>(
                     FindObjectsInactive.Include,
                     FindObjectsSortMode.None).OfType<MultiDynamicNavigationSetter>())
        {
            var (selectables, navigationItems, navigationDirection) = multiDynamicNavigationSetter.GetData();

            foreach (var selectable in selectables)
            {
                if (!selectable)
                    continue;

                if (!currentConnections.TryGetValue(selectable, out DynamicSelectionAux dynamicSelectionAux))
                {
                    currentConnections[selectable] = new DynamicSelectionAux();
                    dynamicSelectionAux = currentConnections[selectable];

                    dynamicSelectionAux.Selectable = selectable;
                }

                switch (navigationDirection)
                {
                    case MultiDynamicNavigationSetter.NavigationDirection.Up:
                        dynamicSelectionAux.UpNavigation.AddRange(navigationItems);
                        break;
                    case MultiDynamicNavigationSetter.NavigationDirection.Down:
                        dynamicSelectionAux.DownNavigation.AddRange(navigationItems);
                        break;
                    case MultiDynamicNavigationSetter.NavigationDirection.Left:
                        dynamicSelectionAux.LeftNavigation.AddRange(navigationItems);
                        break;
                    case MultiDynamicNavigationSetter.NavigationDirection.Right:
                        dynamicSelectionAux.RightNavigation.AddRange(navigationItems);
                        break;
                }
                // Drops null targets, as is done for single setters.
                dynamicSelectionAux.CleanUp();
            }
        }

        print("End FindAllConnections");
        return currentConnections;
    }

    /// <summary>
    /// Returns the entry whose button shares the selectable's GameObject, creating one if none
    /// does; returns null for a null or destroyed selectable. New keys are the object name plus the
    /// lowest free counter, e.g. with Play0 taken a second object named Play gets Play1.
    /// </summary>
    private TagButtonEntry SubscribeNewSelectable(Selectable selectableToAdd)
    {
        if (!selectableToAdd)
            return null;

        string entryKey = null;

        foreach (var (key, entry) in tagButtons)
        {
            if (entry.NavigatorRef && entry.NavigatorRef.gameObject == selectableToAdd.gameObject)
            {
                return entry;
            }
        }

        //First Time Setup
        string name = selectableToAdd.gameObject.name;
        int count = 0;

        while (tagButtons.TryGetValue(entryKey = $"{name}{count}", out TagButtonEntry _))
        {
            count++;
        }

        // An existing TagButtonDynamicNavigation is reused as is; only a newly added one is
        // stamped with the new key.
        if (!selectableToAdd.TryGetComponent(out TagButtonDynamicNavigation navigatorToAdd))
        {
            navigatorToAdd = selectableToAdd.gameObject.AddComponent<TagButtonDynamicNavigation>();
            navigatorToAdd.ButtonKey = entryKey;
        }

        tagButtons[entryKey] = new TagButtonEntry(entryKey, navigatorToAdd);
        return tagButtons[entryKey];
    }

    /// <summary>
    /// Same translation as the last pass of AutoSortShit for one selectable, but without duplicate
    /// checks, so repeated runs append repeated keys.
    /// </summary>
    private void RegisterAux(DynamicSelectionAux dynamicSelectionAux)
    {
        var selectableData = SubscribeNewSelectable(dynamicSelectionAux.Selectable);

        foreach (var u in dynamicSelectionAux.UpNavigation)
        {
            var otherButtonData = SubscribeNewSelectable(u);
            selectableData.UpNavigation.Add(otherButtonData.TagKey);
        }

        foreach (var d in dynamicSelectionAux.DownNavigation)
        {
            var otherButtonData = SubscribeNewSelectable(d);
            selectableData.DownNavigation.Add(otherButtonData.TagKey);
        }

        foreach (var l in dynamicSelectionAux.LeftNavigation)
        {
            var otherButtonData = SubscribeNewSelectable(l);
            selectableData.LeftNavigation.Add(otherButtonData.TagKey);
        }

        foreach (var ri in dynamicSelectionAux.RightNavigation)
        {
            var otherButtonData = SubscribeNewSelectable(ri);
            selectableData.RightNavigation.Add(otherButtonData.TagKey);
        }

        print("Done!");
    }

    [Button]
    private void ClearEmptyEntries()
    {
        // Keys are collected first because removing from a Dictionary while enumerating it throws
        // InvalidOperationException.
        var toRemove = new List<string>();

        foreach (var (key, entry) in tagButtons)
        {
            // Unity's overloaded bool check treats a destroyed component the same as null, so
            // entries whose button was deleted are removed too.
            if (!entry.NavigatorRef)
            {
                toRemove.Add(key);
            }
        }

        toRemove.ForEach(key =>
        {
            tagButtons.Remove(key);
            print("Key removed: " + key);
        });

        print("Done!");
    }
}

/// <summary>
/// One key's button and the keys reachable from it in each direction; lists hold keys, not objects,
/// so they survive the serialized dictionary.
/// </summary>
[Serializable]
public class TagButtonEntry
{
    public TagButtonDynamicNavigation NavigatorRef;
    public string TagKey = "";

    public List<string> UpNavigation = new List<string>();
    public List<string> DownNavigation = new List<string>();
    public List<string> LeftNavigation = new List<string>();
    public List<string> RightNavigation = new List<string>();

    public TagButtonEntry()
    {
    }

    /// <summary>
    /// nav may be null, leaving an entry that ClearEmptyEntries would remove.
    /// </summary>
    public TagButtonEntry(string tagKey, TagButtonDynamicNavigation nav = null)
    {
        TagKey = tagKey;
        NavigatorRef = nav;
    }


    /// <summary>
    /// Unions each direction list with toCopy's, keeping existing order and appending only keys not
    /// yet present; TagKey and NavigatorRef are left untouched.
    /// </summary>
    public void Add(TagButtonEntry toCopy)
    {
        foreach (var nav in toCopy.UpNavigation)
        {
            if (!UpNavigation.Contains(nav))
                UpNavigation.Add(nav);
        }

        foreach (var nav in toCopy.DownNavigation)
        {
            if (!DownNavigation.Contains(nav))
                DownNavigation.Add(nav);
        }

        foreach (var nav in toCopy.LeftNavigation)
        {
            if (!LeftNavigation.Contains(nav))
                LeftNavigation.Add(nav);
        }

        foreach (var nav in toCopy.RightNavigation)
        {
            if (!RightNavigation.Contains(nav))
                RightNavigation.Add(nav);
        }
    }
}

/// <summary>
/// Temporary, object-based form of an entry used while scanning the scene, before selectables have
/// keys.
/// </summary>
[Serializable]
public class DynamicSelectionAux
{
    public Selectable Selectable;

    public List<Selectable> UpNavigation = new List<Selectable>();
    public List<Selectable> DownNavigation = new List<Selectable>();
    public List<Selectable> LeftNavigation = new List<Selectable>();
    public List<Selectable> RightNavigation = new List<Selectable>();

    /// <summary>
    /// The result includes the owning Selectable itself; the HashSet drops repeats, so its order is
    /// not guaranteed.
    /// </summary>
    public List<Selectable> GetAll()
    {
        var set = new HashSet<Selectable> { Selectable };
        set.AddRange(UpNavigation);
        set.AddRange(DownNavigation);
        set.AddRange(LeftNavigation);
        set.AddRange(RightNavigation);
        return set.ToList();
    }

    public void CleanUp()
    {
        // The comparison uses Unity's overloaded != on Selectable, so destroyed objects are
        // dropped along with real nulls; each list is replaced by a new one.
        UpNavigation = UpNavigation.Where(x => x != null).ToList();
        DownNavigation = DownNavigation.Where(x => x != null).ToList();
        LeftNavigation = LeftNavigation.Where(x => x != null).ToList();
        RightNavigation = RightNavigation.Where(x => x != null).ToList();
    }
}
