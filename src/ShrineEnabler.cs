using UnityEngine;

/// <summary>
/// Only holds a serialized ShrineController reference, with no behaviour.
/// </summary>
public class ShrineEnabler : MonoBehaviour {
    [SerializeField] private ShrineController shrineController;
}
