/*
 * Initializes DOTween at Start with safe mode on and no default recycling. It logs only errors
 * when hideStuff is set and reserves room for 1250 tweeners and 125 sequences.
 */
using DG.Tweening;
using UnityEngine;

public class DOTweenConfig : MonoBehaviour
{
    [SerializeField]
    private bool hideStuff;

    private void Start() {
        DOTween
            .Init(recycleAllByDefault: false, useSafeMode: true,
                logBehaviour: hideStuff ? LogBehaviour.ErrorsOnly : LogBehaviour.Default)
            .SetCapacity(tweenersCapacity: 1250, sequencesCapacity: 125);
    }
}
