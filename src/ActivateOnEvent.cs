/*
 * At start, sets the target object's active state when the modifier's status differs from the
 * reverse flag. A nonempty legacy key only prints a deprecation notice.
 */
using UnityEngine;

public class ActivateOnEvent : MonoBehaviour
{
    [SerializeField] private string eventKey = "XmasEvent";
    [SerializeField]
    private DifficultyModifierOptions eventKeyRework;
    [SerializeField] private bool setToState = true;
    [SerializeField] private GameObject objectToActivate;
    [SerializeField] private bool reverse = false;

    private void Start()
    {
        if(eventKey != "")
            print("DEPRECATED " + eventKey);
        if (DifficultyManager.GetModifierStatus(eventKeyRework) != reverse)
            objectToActivate.SetActive(setToState);
    }
}
