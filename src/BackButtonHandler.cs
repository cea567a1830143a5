/*
 * Keeps this object's Button on the BackButtonManager stack while the object is enabled and
 * removes it when the object is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackButtonHandler : MonoBehaviour
{
    private Button btn;

    private void Awake()
    {
        btn = GetComponent<Button>();
    }

    private void OnEnable()
    {
        BackButtonManager.Instance?.Register(btn);
    }

    private void OnDisable()
    {
        BackButtonManager.Instance?.Unregister(btn);
    }
}
