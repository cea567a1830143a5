/*
 * Exposes a single call that marks the current map node complete.
 */
using BRAVETOR.Levels;
using UnityEngine;

public class CompleteMapProgress : MonoBehaviour
{
    public void CompleteProgress()
    {
        MapProgress.Instance.CompleteNode();
    }
}
