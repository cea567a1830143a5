/*
 * Builds a charge from damage reported by an OnDamageController, up to a cap, and hands it out on
 * request. The casting bar shows the fill and turns red at full.
 */
using DG.Tweening;
using UnityEngine;

public class PhylacteryCharge : MonoBehaviour
{
    [SerializeField] private OnDamageController onDamageController;
    [SerializeField] private float maxCharge = 30;
    [SerializeField] private float conversionFactor = 0.5f;
    
    private CastingBar castingBar;
    private float currentCharge;

    private void Awake()
    {
        castingBar = gameObject.GetComponentPlugged<CastingBar>();
    }

    private void Start()
    {
        onDamageController.OnDamageCaused += AddCharge;
    }

    private void AddCharge(float damage)
    {
        // Example: 10 damage with conversionFactor 0.5 adds 5, and the total never passes
        // maxCharge, 30 by default.
        currentCharge = Mathf.Min(currentCharge + damage * conversionFactor, maxCharge);
        UpdateCastingBar();
    }

    public float GetCurrentCharge()
    {
        return currentCharge;
    }

    /// <summary>
    /// Returns the amount asked for if enough is stored; otherwise it returns and empties whatever
    /// remains. With 3 stored and 5 requested, it returns 3 and the charge becomes 0.
    /// </summary>
    public float TryGetCharge(float required)
    {
        if (currentCharge >= required)
        {
            currentCharge -= required;
            UpdateCastingBar();
            return required;
        }

        float retrievedCharge = currentCharge;
        currentCharge = 0;
        UpdateCastingBar();

        return retrievedCharge;
    }

    private void UpdateCastingBar()
    {
        castingBar.SetValue(currentCharge / maxCharge);
        // Red only at exactly maxCharge, which the Min clamp in AddCharge reaches on overflow.
        castingBar.SetColor(currentCharge == maxCharge ? Color.red : Color.white);
    }
}
