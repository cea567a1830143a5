/*
 * Sweeps a material's shine once each time the pointer enters. The location snaps to 0, and Update
 * eases it toward 1 using unscaled time, so it still animates while time scale is zero. Start and
 * OnDestroy reset it to 0, and leaving does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShineOnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Material mainMaterial;

    private float slideSpeed = 5;
    private float value = 0;

    public void Update()
    {
        float newValue = Mathf.Lerp(mainMaterial.GetFloat("_ShineLocation"), value, Time.unscaledDeltaTime * slideSpeed);
        mainMaterial.SetFloat("_ShineLocation", newValue);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        mainMaterial.SetFloat("_ShineLocation", 0);
        value = 1;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    private void Start()
    {
        mainMaterial.SetFloat("_ShineLocation", 0);
    }

    private void OnDestroy()
    {
        mainMaterial.SetFloat("_ShineLocation", 0);
    }
}
