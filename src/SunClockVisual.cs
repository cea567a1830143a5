/*
 * Spins the inner clock image with the sun cycle and swaps both clock sprites when the clock
 * reports a skin change.
 */
using UnityEngine;
using UnityEngine.UI;

public class SunClockVisual : MonoBehaviour
{
    [SerializeField]
    private Image innerImage;
    [SerializeField]
    private Image outerImage;
    private SunClockManager sunClock;

    private void Awake() => this.sunClock = SunClockManager.Instance;

    private void OnEnable() => this.sunClock.OnSkinChange += new System.Action<SkinData>(this.SkinChange);

    private void OnDisable() => this.sunClock.OnSkinChange -= new System.Action<SkinData>(this.SkinChange);

    /// <summary>
    /// Cycle progress maps to a full turn; e.g. 0.25 gives 90 degrees.
    /// </summary>
    private void Update() => this.innerImage.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 360f * this.sunClock.GetCycleProgress());

    private void SkinChange(SkinData skinData)
    {
        this.innerImage.sprite = skinData.GetExtraSkin("TheSun_ClockInner", false);
        this.outerImage.sprite = skinData.GetExtraSkin("TheSun_ClockOuter", false);
    }
}
