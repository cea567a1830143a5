/*
 * Sets a Selectable's explicit up, down, left and right navigation from string keys. While active,
 * each button registers its ButtonKey as an enabled tag with the shared
 * TagButtonDynamicNavigationManager and listens to OnTagChanges. On every change it reads its
 * entry's candidate key list for each direction and points that direction at the first candidate
 * whose tag is enabled. The manager is read in Start, so the OnEnable call that comes before Start
 * does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static TagButtonDynamicNavigation;


public class TagButtonDynamicNavigation : MonoBehaviour {

    public string ButtonKey = "";

    /// <summary>
    /// The key last applied in each direction, compared with candidates so an unchanged direction
    /// is not rewritten.
    /// </summary>
    [SerializeField] string upCurrent = "";
    [SerializeField] string downCurrent = "";
    [SerializeField] string leftCurrent = "";
    [SerializeField] string rightCurrent = "";

    TagButtonDynamicNavigationManager tagController;
    TagButtonEntry myEntry;
    [SerializeField] bool debugPrint;

    public enum NavDirection { Up, Down, Left, Right }

    Selectable selectable;
       /// <summary>
       /// A snapshot of the enabled tags, refreshed on every UpdateAll.
       /// </summary>
       List<string> activeTags = new List<string>();

    void Awake()
    {
        selectable = GetComponent<Selectable>();
    }

    private void Start() {

        tagController = TagButtonDynamicNavigationManager.Instance;
        ActivateTag();
    }
    private void OnEnable() {
        ActivateTag();
    }

    bool GenerateKey() {       
        return true;
    }

    void GenerateAllKeys() {

    }

    /// <summary>
    /// Unsubscribing before subscribing means repeated enables never register UpdateAll twice. The
    /// direct UpdateAll call applies navigation immediately instead of waiting for the next change.
    /// </summary>
    void ActivateTag() {
        if (!tagController)         
            return;

        if (debugPrint)        
            print("Tag activated - " + gameObject.name);
        
        tagController.EnableTag(ButtonKey);
        tagController.OnTagChanges -= UpdateAll;
        tagController.OnTagChanges += UpdateAll;

        UpdateAll();
    }

    /// <summary>
    /// If Start never ran, tagController is null and nothing is unregistered.
    /// </summary>
    void OnDisable() {
        if (debugPrint)
        print("Tag deactivated - " + gameObject.name + " (has tagController? " + (tagController != null) + ")");


        if (!tagController)         
            return;
        

        tagController.OnTagChanges -= UpdateAll;
        tagController.DisableTag(ButtonKey);
        
    }
    public Selectable GetSelectable() {
        return selectable;
    }

    /// <summary>
    /// The entry and the tag snapshot are refreshed before all four directions are processed, so
    /// every direction uses the same data.
    /// </summary>
    void UpdateAll() {

        myEntry = tagController.GetEntryData(ButtonKey);
        activeTags = tagController.GetEnabledTags();

        UpdateDirection(NavDirection.Up);
        UpdateDirection(NavDirection.Down);
        UpdateDirection(NavDirection.Left);
        UpdateDirection(NavDirection.Right);
    }

    void UpdateDirection(NavDirection dir) {
        List<string> keyList;
        string currKey;

        switch (dir) {
            case NavDirection.Up:
                keyList = myEntry.UpNavigation;
                currKey = upCurrent;
                break;
            case NavDirection.Down:
                keyList = myEntry.DownNavigation; 
                currKey = downCurrent; 
                break;
            case NavDirection.Left:
                keyList = myEntry.LeftNavigation; 
                currKey = leftCurrent; 
                break;
            case NavDirection.Right: 
                keyList = myEntry.RightNavigation;
                currKey = rightCurrent; 
                break;
            default: 
                return;
        }

        if (debugPrint)
            print($"UpdateDirection {dir} - {gameObject.name}\nCurrent key: {currKey}\nList: {string.Join(", ", keyList)}");


        // List order is priority. For example, if Up lists A then B and only B is enabled, Up goes
        // to B; when A becomes enabled later, A replaces B. If no candidate is enabled, the
        // direction keeps its old target.
        foreach (var candidate in keyList) {

            // Check if this candidate key is "active right now"
            if (activeTags.Contains(candidate)) {

                // If the entire first candidate is a different key than our current, we do a swap
                if (candidate != currKey) {
                    ApplyNavigationChange(dir, candidate);
                    if (debugPrint)
                        print($"UpdateDirection Result ({gameObject.name})\n - Final key: {candidate}\n - Old key: {currKey}");

                    return;
                }
                else {
                    //mesmo key, mas nav diferente (o botão foi removido / alterado)
                    var navCurrent = GetCurrentNavDestination(dir);
                    var navTarget = tagController.GetEntrySelectable(candidate);

                    if (navCurrent != navTarget) {
                        ApplyNavigationChange(dir, candidate);
                        if (debugPrint)
                            print($"(Reseting because target changed) UpdateDirection Result ({gameObject.name})\n - Final key: {candidate}\n - Old key: {currKey}");
                    }


                    return;
                }

            }
        }
    }

    /// <summary>
    /// Navigation is a struct, so a copy is changed and assigned back; setting fields on
    /// selectable.navigation directly would not take effect.
    /// </summary>
    void ApplyNavigationChange(NavDirection dir, string newKey)
    {
        if (debugPrint)
            print($"ApplyNavigationChange ({dir}: {newKey}) - {gameObject.name}");

        var nav = selectable.navigation;

        Selectable newSelectable = tagController.GetEntrySelectable(newKey);

        if (debugPrint)
            print($"targetSelectable: ({newSelectable}) - {gameObject.name}");

        switch (dir) {

            case NavDirection.Up:
            {
                upCurrent = newKey;
                nav.selectOnUp = newSelectable;
                break;
            }

            case NavDirection.Down:
            {
                downCurrent = newKey;
                nav.selectOnDown = newSelectable;
                break;
            }

            case NavDirection.Left:
            {
                leftCurrent = newKey;
                nav.selectOnLeft = newSelectable;
                break;
            }

            case NavDirection.Right:
            {
                rightCurrent = newKey;
                nav.selectOnRight = newSelectable;
                break;
            }
        }
        selectable.navigation = nav;
    }


    private Selectable GetCurrentNavDestination(NavDirection dir) {
        Selectable currentSelectable = dir switch {
            NavDirection.Up => selectable.navigation.selectOnUp,
            NavDirection.Down => selectable.navigation.selectOnDown,
            NavDirection.Left => selectable.navigation.selectOnLeft,
            NavDirection.Right => selectable.navigation.selectOnRight,
            _ => null,
        };
        return currentSelectable;
    }
}
