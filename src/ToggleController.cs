/*
 * Keeps a marker image's visibility in step with a bool state, whether the state is set directly
 * or flipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleController : MonoBehaviour
{
    [SerializeField] private Image marker;
    [SerializeField] public bool state;

    public void Start() 
    {
        marker.enabled = state;
    }

    public void SetState(bool _value)
    {
        state = _value;
        marker.enabled = state;
    }

    public void Toggle()
    {
        state = !state;
        marker.enabled = state;
    }
}
