/*
 * Serializable pair of a synergy name and its token quantity.
 */
using Synergies;

[System.Serializable]
public class SaveTokenData{
    public string SynergyName;
    public int Quantity;
}
