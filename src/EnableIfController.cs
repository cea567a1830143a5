/*
 * Every frame, turns enableObject on when controller input is detected and off otherwise, with
 * reverse flipping the result. Classic input tests the last device used; otherwise the test is
 * whether the mouse is inactive.
 */
using UnityEngine;

public class EnableIfController : MonoBehaviour
{
    [SerializeField] private GameObject enableObject;

    [SerializeField] private bool reverse;
    
    
    private void Start()
    {
        Refresh();
    }

    private void Update()
    {
        Refresh();
    }

    private void Refresh()
    {
        bool isController = ClassicInput.Active
            ? InputManager.IsLastDeviceGamepad
            : !InputManager.IsMouseActive;
        enableObject.SetActive(!(isController == reverse));
    }

}
