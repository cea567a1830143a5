/*
 * Ends a projectile after a set time, either by destroying its GameObject or, when hitNull is set,
 * by calling HitSomething(null) on its projectile component. If blinkFlag is set, the sprite also
 * fades in a loop during the last quarter of that time. SetUp starts the countdown, either from
 * Start using autoTimer or from other code.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class ProjectileExpirationTimer : MonoBehaviour
{
    [SerializeField] private SpriteRenderer renderer;
    [SerializeField] private bool blinkFlag = true;
    [SerializeField] private bool autoSetUp = false;
    [SerializeField] private float autoTimer = 8f;
    [SerializeField] private bool hitNull = false;

    private IProjectileEntity projectile;

    private void Awake()
    {
        // SmartProjectile is tried first and DummyProjectile second. The component is only used
        // when hitNull is set.
        projectile = GetComponent<SmartProjectile>();
        if (projectile == null)
        {
            projectile = GetComponent<DummyProjectile>();
        }
        // A renderer assigned in the inspector takes precedence over the one on this GameObject.
        renderer = renderer ? renderer : GetComponent<SpriteRenderer>();
    }
    void Start()
    {
        if (autoSetUp)
        {
            SetUp(autoTimer);
        }
    }

    private void OnDestroy()
    {
        // Kills tweens on the renderer and transform so the endless fade does not outlive the
        // object.
        renderer.DOKill();
        transform.DOKill();
    }

    public void SetUp(float timer)
    {
        if(blinkFlag)
        {
            StartCoroutine(Blink(timer));
        }

        if (hitNull)
        {
            StartCoroutine(Hit(timer));
        }
        else
        {
            Destroy(gameObject, timer);
        }
    }

    IEnumerator Blink(float timer)
    {
        // With timer 8 the blink starts at 6 seconds. Each loop fades alpha from 1 to 0.1 over
        // half a second and repeats until killed.
        yield return new WaitForSeconds(timer * 0.75f);
        renderer.DOFade(0.1f, 0.5f).From(1f, true, false).SetLoops(-1);
    }

    IEnumerator Hit(float timer)
    {
        yield return new WaitForSeconds(timer);
        projectile.HitSomething(null);
    }
}
