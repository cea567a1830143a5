/*
 * Runs a repeating shine on a material. Every five seconds a coroutine snaps _ShineLocation to 0,
 * and Update eases it toward 1 each frame at a rate set by slideSpeed and scaled time.
 */
using UnityEngine;
using System.Collections;

public class ShineEffect : MonoBehaviour
{
    [SerializeField]
    private Material mainMaterial;

    private float slideSpeed = 5;
    private float value = 0;

    public void Start()
    {
        StartCoroutine(PerformShineEffect());
    }

    public void Update()
    {
        float newValue = Mathf.Lerp(mainMaterial.GetFloat("_ShineLocation"), value, Time.deltaTime * slideSpeed);
        mainMaterial.SetFloat("_ShineLocation", newValue);
    }

    private IEnumerator PerformShineEffect()
    {
        while (true)
        {
            mainMaterial.SetFloat("_ShineLocation", 0);
            yield return new WaitForSeconds(5f);
            // During the first five seconds the target is still 0, so no sweep plays.
            value = 1;
        }
    }
}
