using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the bonfires of the owl fight. Exactly one is meant to be lit at a time; if none is lit at
/// Start, a random one is lit.
/// </summary>
public class BonfireManager : MonoBehaviour
{
    public static BonfireManager Instance;

    [SerializeField] private List<BonfireBehaviour> bonfires = new List<BonfireBehaviour>();

    public List<BonfireBehaviour> Bonfires => bonfires;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        TurnAnyOn();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public BonfireBehaviour GetLitBonfire()
    {
        return bonfires.FirstOrDefault(x => x && x.IsLit);
    }

    /// <summary>
    /// Returns the lit bonfire and a random unlit one to light next; both are null when none is lit.
    /// </summary>
    public (BonfireBehaviour, BonfireBehaviour) GetBonfires()
    {
        var litBonfire = GetLitBonfire();

        if (!litBonfire)
        {
            return (null, null);
        }

        return (litBonfire, bonfires.Where(x => x && !x.IsLit).Random());
    }

    /// <summary>
    /// Lights a random bonfire, unless one is already lit.
    /// </summary>
    public void TurnAnyOn()
    {
        if (GetLitBonfire())
        {
            return;
        }

        var bonfire = bonfires.Where(x => x).Random();
        if (bonfire)
        {
            bonfire.TurnOn();
        }
    }

    public void TurnAllOff()
    {
        foreach (var bonfire in bonfires)
        {
            if (bonfire) bonfire.TurnOff();
        }
    }
}
