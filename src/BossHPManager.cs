/*
 * A scene singleton that hands out the main boss bar, or the mini bars in list order.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossHPManager : MonoBehaviour
{
    public static BossHPManager Instance;

    [SerializeField] private BossHPAux mainBar;
    [SerializeField] private List<BossHPAux> miniBars = new List<BossHPAux>();

    private int miniBarIndex = -1;

    private void Awake()
    {
        Instance = this;
    }

    public BossHPAux RequestBar(bool isMini = false)
    {
        if (isMini)
        {
            // The index starts at -1, so the first mini request gets miniBars[0]. The index never
            // resets, and a request beyond the end of the list throws ArgumentOutOfRangeException.
            miniBarIndex++;
            return miniBars[miniBarIndex];
        }

        return mainBar;
    }
}
