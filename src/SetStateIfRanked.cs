/*
 * On each enable, sets the target, which defaults to this object, to targetState only when the
 * duel rank is Ranked; otherwise it is left untouched.
 */
using UnityEngine;

public class SetStateIfRanked : MonoBehaviour
{
    [SerializeField] private GameObject targetObject;
    [SerializeField] private bool targetState;

    void OnEnable()
    {
        bool isRanked = DuelRankManager.CurrentRank == DuelRanks.Ranked;
        if (targetObject == null)
        {
            targetObject = gameObject;
        }
        
        if (isRanked)
        {
            targetObject.SetActive(targetState);
        }
    }
}
