/*
 * Sets how long a SmartProjectile on this object waits when it starts off screen; without one it
 * does nothing.
 */
using UnityEngine;

public class OutOfCameraSmartProjectileSetter : MonoBehaviour
{
    [SerializeField]
    private float bufferTime = 2f;

    private void Awake ()
    {
        if (TryGetComponent(out SmartProjectile smartProjectile))
        {
            smartProjectile.BufferOutOfCamera = bufferTime;
        }
    }
}
