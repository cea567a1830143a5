/*
 * Runs one of two event lists, depending on whether the active scene's base name matches the
 * configured name.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class SceneUIActionFilter : MonoBehaviour
{
    [SerializeField] private string sceneName = "TODO";
    [SerializeField] private UnityEvent trueActions = new UnityEvent();
    [SerializeField] private UnityEvent falseActions = new UnityEvent();

    public void Activate()
    {
        if (ClassicTooltips.BaseScene(SceneManager.GetActiveScene().name) == sceneName)
        {
            // The early return means only one list runs per call.
            trueActions.Invoke();
            return;
        }

        falseActions.Invoke();
    }

}
