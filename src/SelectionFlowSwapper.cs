/*
 * When disabled, restores each Selectable's saved navigation from the saved list and clears the
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectionFlowSwapper : MonoBehaviour
{
    [SerializeField] private Selectable selectable;
    [SerializeField] private List<Selectable> upList = new();
    [SerializeField] private List<Selectable> downList = new();
    [SerializeField] private List<Selectable> leftList = new();
    [SerializeField] private List<Selectable> rightList = new();

    List<(Selectable, Navigation)> saved = new();

    private void Awake()
    {
        // Uses a Selectable on the same object when none is assigned.
        if (!selectable)
        {
            selectable = GetComponent<Selectable>();
        }
    }

    private void OnEnable()
    {
    }
    private void OnDisable()
    {
        foreach (var item in saved)
        {
            var selectable = item.Item1;
            var navigation = item.Item2;
            selectable.navigation = navigation;
        }
        saved.Clear();
    }
}
