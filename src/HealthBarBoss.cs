/*
 * Connects a unit's Health to a boss health bar requested from BossHPManager. The bar is requested
 * in Start, optionally one frame late, and set up a frame after that. It then mirrors the health
 * fraction on each change and plays a kill animation on death. Replace retires the current bar and
 * requests a new one after a delay.
 */
using System.Collections;
using UnityEngine;
public class HealthBarBoss : MonoBehaviour
{
    [SerializeField] string bossName = "Boss";
    [SerializeField] bool useMiniBar;
    [SerializeField] bool delayOneFrame;
    Health health;
    GraphicsContainer graphicsContainer;
    public BossHPAux BossHPRef { get; set; }

    private void Awake()
    {
        health = gameObject.GetComponentPlugged<Health>();
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
        health.OnDiedEvent += OnKill;
    }
    IEnumerator Start()
    {
        if (delayOneFrame) yield return null;
        BossHPRef = BossHPManager.Instance.RequestBar(useMiniBar);
        // Waits one more frame between getting the bar and setting it up.
        yield return null;
        BossHPRef.SetUp(bossName, graphicsContainer.MainColor);
        BossHPRef.SetHealth(health.GetPercentage());
    }
    void OnEnable()
    {
        health.OnChangedEvent += UpdateHpBar;
    }
    void OnDisable()
    {
        health.OnChangedEvent -= UpdateHpBar;
    }
    public void UpdateHpBar(float a)
    {
        if (BossHPRef)
        {
            BossHPRef.SetHealth(health.GetPercentage());
        }
    }

    void OnKill(Health a)
    {
        if (BossHPRef)
        {
            BossHPRef.KillAnimation();
        }
    }

    /// <summary>
    /// Plays the old bar's kill animation at once; ReplaceAux requests the new bar once the delay
    /// has passed.
    /// </summary>
    public void Replace(string newName, bool isMini, float delay = 1.5f)
    {
        if (BossHPRef) BossHPRef.KillAnimation();
        useMiniBar = isMini;
        bossName = newName;
        StartCoroutine(ReplaceAux(delay));
    }
    IEnumerator ReplaceAux(float delay)
    {
        yield return new WaitForSeconds(delay);
        BossHPRef = BossHPManager.Instance.RequestBar(useMiniBar);
        BossHPRef.SetUp(bossName, graphicsContainer.MainColor);
        BossHPRef.SetHealth(health.GetPercentage());
    }
}
