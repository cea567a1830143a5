using System.Collections.Generic;
using UnityEngine;


public class RandomFloatingTextEffect : FloatingTextEffect
{
    /// <summary>
    /// Sets the Font Text Content with one of the
    /// <see cref="randomOptions"/> before playing
    /// </summary>
    public override void PlayAtPosition(Vector3 position)
    {
        // Picks an option from the list each time the effect plays, before the base class shows
        // it.
        textContent = randomOptions.Random();
        base.PlayAtPosition(position);
    }

    [SerializeField] private List<string> randomOptions = new List<string>();
}
