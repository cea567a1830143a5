/*
 * Turns the object each frame, after Update, so that it faces the mouse cursor in the 2D plane.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class RotateTowardsMouseNew : MonoBehaviour
{
    void LateUpdate()
    {
        Vector3 mouseWorldPosition = GetMouseWorldPosition();
        float angle = GetAngleFromVector(Utility.Extensions.DirectionTo(transform.position, mouseWorldPosition));
        transform.eulerAngles = new Vector3(0, 0, angle);
    }

    public static Vector3 GetMouseWorldPosition()
    {
        // Without a mouse, returns the origin, so the object faces the world origin.
        if (Mouse.current == null) {
            return Vector3.zero;
        }
        Vector2 mousePos = Mouse.current.position.ReadValue();
        // Uses the near clip plane as depth, then sets z to zero so the direction stays in the XY
        // plane.
        Vector3 vector = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, Camera.main.nearClipPlane));
        vector.z = 0f;
        return vector;
    }

    public static float GetAngleFromVector(Vector3 vector)
    {
        // Angle in degrees from +X, counterclockwise: (0,1) gives 90 and (-1,0) gives 180.
        return Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;
    }
}
