/*
 * Entry point that rebuilds the player's duel hero cards from the current party.
 */
using UnityEngine;

public class DuelLoadPartyCards : MonoBehaviour {
    public void Activate () {
        DuelPartyData.Instance.PreparePlayerCards();
    }
}
