/*
 * On each enable, sets the target, or this object if none is assigned, to stateTarget once at
 * least one tutorial run is counted, and to the opposite before that.
 */
using UnityEngine;

public class SetStateBasedOnTutorial : MonoBehaviour
{
    [SerializeField] private bool stateTarget;
    [SerializeField] private GameObject objectToChanceState;
    private void OnEnable()
    {
        GameObject _object = objectToChanceState == null ? gameObject : objectToChanceState;
        if (FunStuffProgression.GetCounter(FunStuffCounterTypes.TutorialRuns) > 0)
        {
            _object.SetActive(stateTarget);
        }
        else
        {
            _object.SetActive(!stateTarget);
        }
    }
}
