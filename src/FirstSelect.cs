/*
 * Once enabled, waits either the configured number of frames or until the end of the frame. It
 * then registers itself with InputManager as a first selection and makes its object the
 * EventSystem's selected object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FirstSelect : MonoBehaviour
{
    [SerializeField] private int frames = 1;
    [SerializeField] private bool delayInsert;
    private Coroutine coroutine;

    private void OnEnable()
    {
        coroutine = delayInsert ? StartCoroutine(WickedExtensions.Wait1Frame(InsertSelection, frames))
                                : StartCoroutine(WickedExtensions.WaitEndFrame(InsertSelection));
    }

    private void OnDisable()
    {
        // Stopping the pending wait keeps InsertSelection from running after the object is
        // disabled.
        if(coroutine != null)
            StopCoroutine(coroutine);
        InputManager.RemoveFirstSelection(this);
    }

    private void InsertSelection()
    {
        InputManager.AddFirstSelection(this);
        InputManager.SelectObject(this.gameObject, true);
        EventSystem.current.SetSelectedGameObject(this.gameObject);
    }
}
