/*
 * Forwards each Activate call to an inspector-configured UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class UIUnityActionBundle : MonoBehaviour
{
    [SerializeField] private UnityEvent unityEvent;
    
    public void Activate()
    {
        unityEvent?.Invoke();
    }
}
