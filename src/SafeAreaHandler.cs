/*
 * Fits this RectTransform to the device safe area once at start by turning the safe area's pixel
 * rectangle into normalized anchors.
 */
using UnityEngine;


/// <summary>
/// Scales UI Canvas inside screen safe area
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class SafeAreaHandler : MonoBehaviour
{
    private void Start()
    {
        ApplySafeArea();
    }

    private void ApplySafeArea()
    {
        var safeArea = Screen.safeArea;
        var parentRect = GetComponent<RectTransform>();
        var anchorMin = safeArea.position;
        var anchorMax = safeArea.position + safeArea.size;
        // Example: on a 1000-pixel-wide screen with a safe area from x 50 to 950, the anchors
        // become 0.05 and 0.95.
        anchorMin.x = anchorMin.x / Screen.width;
        anchorMin.y = anchorMin.y / Screen.height;
        anchorMax.x = anchorMax.x / Screen.width;
        anchorMax.y = anchorMax.y / Screen.height;
        parentRect.anchorMin = anchorMin;
        parentRect.anchorMax = anchorMax;
    }
}
