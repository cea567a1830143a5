/*
 * Once at Start, sets target active to state in duel mode and to the opposite otherwise.
 */
using UnityEngine;

public class SetStateIfDuel : MonoBehaviour
{
    [SerializeField] private GameObject target;
    [SerializeField] private bool state;
        
    void Start()
    {
        if(DuelProgressManager.IsGameModeDuel)
            target.SetActive(state);
        else
            target.SetActive(!state);
    }
}
