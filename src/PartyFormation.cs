/*
 * Exposes an inspector-set array of Transforms called Formation, with no logic.
 */
using UnityEngine;



public class PartyFormation : MonoBehaviour
{
    public Transform[] Formation;

}
