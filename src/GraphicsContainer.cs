/*
 * Drives an entity's on-screen look: Awake gathers the body, weapon, hand and auxiliary sprite
 * renderers and records their starting colors, alphas and scales. From there it applies skin
 * sprites, level-based rank star and weapon sprites, tinted flashes, fades, facing direction and
 * bounce tweens through DOTween. Start runs RefreshSkin then SetLevel, and the same Start reruns
 * whenever the skin controller raises OnSkinChange, while health changes trigger Flash. SetAlpha
 * writes the shared bodyAlpha and handAlpha targets, and Flash, SetColor and ResetColor restore
 * those alphas, so a tint does not undo a fade. Weapon swaps can be locked or timed, and
 * RestoreWeaponSprite returns to the sprite last given to SetOriginalWeaponSprite.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Serialization;
using BRAVETOR.Tweens;
using System;

public class GraphicsContainer : MonoBehaviour
{
    /// <summary>
    /// Extra renderers that join allRenderers after the body, weapon and hand; Flash tints them
    /// using the body alpha.
    /// </summary>
    [SerializeField] private List<SpriteRenderer> auxiliaryRenderers = new();
    [SerializeField] private Transform graphics;
    [SerializeField] private RectTransform uiContainer;
    [SerializeField] private Image rankRenderer;
    [SerializeField] private Sprite[] rankStars;
    [SerializeField] private Sprite[] rankWeapons;
    [SerializeField] private Animator movementAnimator;
    [SerializeField] private TweenFloaty attackAnimator;

    public bool CanLookAtTarget = true;
    public Color MainColor;
    public SpriteRenderer handSpriteRenderer;
    public SpriteRenderer BodySpriteRenderer;
    public SpriteRenderer WeaponSpriteRenderer;

    /// <summary>
    /// Filled in Awake in the order body, weapon, hand, then auxiliaries; SetColor and ResetColor
    /// walk this list by index alongside originalColors.
    /// </summary>
    private List<SpriteRenderer> allRenderers = new();
    private List<Color> originalColors = new();

    public Vector3 OriginalSize { get; set; } = Vector3.one;

    private EntityController     entityController;
    private AttributeController  attributeController;
    private SkinController       skinController;
    private Health               health;

    /// <summary>
    /// Target alphas kept apart from the renderers' live colors, so a color tween can end on the
    /// faded alpha rather than the sprite's own.
    /// </summary>
    private float               bodyAlpha = 1f;
    private float               handAlpha = 1f;
    private float               baseAlpha = 1f;

    private bool  stareFlag;

    private Coroutine lookAtCoroutine;

    private Vector3 bodyOriginalScale;
    private Sprite originalWeaponSprite;
    /// <summary>
    /// While set, SetWeaponSprite and RestoreWeaponSprite return early unless called with
    /// forceUnlock.
    /// </summary>
    private bool weaponSwapLock = false;
    private Coroutine weaponSwapRoutine;

    public Action<Color> OnNewMainColor;

    private void Awake()
    {
        entityController = GetComponent<EntityController>();
        attributeController = GetComponent<AttributeController>();
        skinController = GetComponent<SkinController>();
        health = GetComponent<Health>();

        // The body's alpha seeds both bodyAlpha and baseAlpha, and its scale is the rest size that
        // QuiverAnimation bounces back to.
        if (BodySpriteRenderer)
        {
            allRenderers.Add(BodySpriteRenderer);
            bodyAlpha = BodySpriteRenderer.color.a;
            baseAlpha = bodyAlpha;
            bodyOriginalScale = BodySpriteRenderer.transform.localScale;
        }

        if (WeaponSpriteRenderer)
        {
            allRenderers.Add(WeaponSpriteRenderer);
        }

        if (handSpriteRenderer)
        {
            // The hand is tinted with the inspector MainColor before its alpha is read, so
            // handAlpha takes MainColor's alpha.
            handSpriteRenderer.color = MainColor;
            handAlpha = handSpriteRenderer.color.a;
            allRenderers.Add(handSpriteRenderer);
        }
        
        allRenderers.AddRange(auxiliaryRenderers);

        foreach (var renderer in allRenderers)
        {
            if (renderer)
            {
                originalColors.Add(renderer.color);
            }
        }

        OriginalSize = transform.localScale;
    }

    private void Start()
    {
        RefreshSkin();
        SetLevel();
    }

    /// <summary>
    /// An empty ExtraID selects the regular hero skin: body sprite and main color are set, and the
    /// skin's weapon list replaces rankWeapons when it has entries. Otherwise the extra skin is
    /// shown, or the bard skin during the AprilFools event, and main color and weapons stay as they
    /// were.
    /// </summary>
    public void RefreshSkin()
    {
        if (!skinController)
            return;

        var data = skinController.GetSkinData();
        if (data == null)
            return;

        if (skinController.ExtraID == "")
        {
            BodySpriteRenderer.sprite = data.GetHeroSkin(skinController);
            ChangeMainColor(data.GetMainColor());
            
            var weapons = data.GetWeaponsSkin();
            if (!weapons.IsEmpty())
            {
                rankWeapons = weapons.ToArray();
            }
        }
        else
        {
            if (EventSetter.Instance.Event == EventOptions.AprilFools)
                BodySpriteRenderer.sprite = SkinManager.Instance.BardSkin.GetHeroSkin(skinController.IsShadow);
            else
                BodySpriteRenderer.sprite = data.GetExtraSkin(skinController);
        }
    }
    
    public Sprite GetOriginalWeaponSprite()
    {
        return originalWeaponSprite;
    }

    /// <summary>
    /// Sets both the shown sprite and the one RestoreWeaponSprite returns to; without a weapon
    /// renderer nothing changes.
    /// </summary>
    public void SetOriginalWeaponSprite(Sprite newWeapon)
    {
        if (!WeaponSpriteRenderer)
        {
            return;
        }
        
        WeaponSpriteRenderer.sprite = newWeapon;
        originalWeaponSprite = newWeapon;
    }

    void OnEnable()
    {
        // Start itself is subscribed, so a skin change reruns both RefreshSkin and SetLevel.
        if (skinController)
            skinController.OnSkinChange += Start;

        if (health)
            health.OnChangedEvent += Flash;
    }

    private void OnDisable()
    {
        if (skinController)
            skinController.OnSkinChange -= Start;

        if (health)
            health.OnChangedEvent -= Flash;
    }

    private void OnDestroy()
    {
        BodySpriteRenderer.DOKill();
        handSpriteRenderer.DOKill();

        if (WeaponSpriteRenderer)
        {
            WeaponSpriteRenderer.DOKill();
            WeaponSpriteRenderer.transform.DOKill();
        }
    }
    
    /// <summary>
    /// Only entities tagged hero show a rank star; star and weapon are both picked from their
    /// arrays by level through SafeIndex. The weapon goes through SetOriginalWeaponSprite, so it
    /// also becomes the restore target.
    /// </summary>
    public void SetLevel()
    {
        var level = attributeController.GetLevel();
        
        if (entityController.IsOfTag("hero") && rankStars.Length > 0)
        {
            rankRenderer.enabled = true;
            rankRenderer.sprite = rankStars.SafeIndex(level);
        }

        if (rankWeapons.Length > 0)
        {
            SetOriginalWeaponSprite(rankWeapons.SafeIndex(level));
        }
    }

    public void AttackAnimation()
    {
        if (!WeaponSpriteRenderer)
        {
            return;
        }
        
        // The weapon starts at 1.75 times unit scale and bounces to unit scale over 0.3 seconds,
        // whatever its earlier scale was.
        WeaponSpriteRenderer.transform
            .DOScale(Vector3.one, 0.3f)
            .From(Vector3.one * 1.75f)
            .SetEase(Ease.OutBounce);
    }

    public void QuiverAnimation()
    {
        var bodyTransform = BodySpriteRenderer.transform;
        // Killing running body tweens first keeps repeated quivers from stacking, and the tween
        // targets the scale recorded in Awake.
        bodyTransform.DOKill();
        bodyTransform.DOScale(bodyOriginalScale, 0.3f)
                     .From(bodyOriginalScale * 1.75f)
                     .SetEase(Ease.OutBounce);
    }

    /// <summary>
    /// A locked swap is ignored unless forceUnlock is passed; an accepted call then sets the lock
    /// to lockWeapon. A positive duration restarts the timer that later restores the original
    /// sprite, so duration 3 reverts three seconds on even if locked; a non-positive duration
    /// leaves any running timer alone.
    /// </summary>
    public void SetWeaponSprite(Sprite newWeaponSprite, bool lockWeapon = false, bool forceUnlock = false, float duration = -1.0f)
    {
        if (!WeaponSpriteRenderer || (weaponSwapLock && !forceUnlock))
        {
            return;
        }

        weaponSwapLock = lockWeapon;

        if (duration > 0.0f)
        {
            if (weaponSwapRoutine != null)
            {
                StopCoroutine(weaponSwapRoutine);
            }

            weaponSwapRoutine = StartCoroutine(ClockWeaponSprite(duration));
        }

        WeaponSpriteRenderer.sprite = newWeaponSprite;
    }

    IEnumerator ClockWeaponSprite(float duration)
    {
        yield return new WaitForSeconds(duration);
        weaponSwapRoutine = null;
        // forceUnlock lets the timed revert get past a lock set by the same swap.
        RestoreWeaponSprite(forceUnlock: true);
    }

    /// <summary>
    /// Stops any pending timer, clears the lock and shows the sprite last given to
    /// SetOriginalWeaponSprite.
    /// </summary>
    public void RestoreWeaponSprite(bool forceUnlock = false)
    {
        if (!WeaponSpriteRenderer || (weaponSwapLock && !forceUnlock))
        {
            return;
        }

        if (weaponSwapRoutine != null)
        {
            StopCoroutine(weaponSwapRoutine);
        }
        weaponSwapLock = false;

        WeaponSpriteRenderer.sprite = originalWeaponSprite;
    }

    /// <summary>
    /// Positive after the last turn went toward a point with equal or greater x, negative
    /// otherwise.
    /// </summary>
    public float GetLookingSide() =>
        graphics.localScale.x;

    /// <summary>
    /// Only the sign of the graphics x scale changes and its size is kept; a point straight above
    /// or below counts as the positive side. force bypasses CanLookAtTarget and cancels a running
    /// stare.
    /// </summary>
    public void LookAt(Vector3 lookPoint, bool force = false)
    {
        if (!force && !CanLookAtTarget)
            return;

        if (force && lookAtCoroutine != null)
            StopCoroutine(lookAtCoroutine);

        var direction = transform.position.DirectionTo(lookPoint);
        var updatedGraphicSize = graphics.localScale;
        updatedGraphicSize.x = direction.x >= 0.0f
                                   ? Mathf.Abs(updatedGraphicSize.x)
                                   : -Mathf.Abs(updatedGraphicSize.x);
        graphics.localScale = updatedGraphicSize;
    }

    /// <summary>
    /// Turns toward a moving transform every frame for duration seconds, replacing any earlier
    /// stare.
    /// </summary>
    public void LookAt(Transform lookTarget, float duration = 2f)
    {
        if (!lookTarget || !CanLookAtTarget)
            return;

        if (lookAtCoroutine != null)
            StopCoroutine(lookAtCoroutine);

        lookAtCoroutine = StartCoroutine(StareAt(lookTarget, duration));
    }

    /// <summary>
    /// The stored alphas are updated first so later flashes and tints keep this alpha; DOKill(true)
    /// completes running tweens before the new fades begin.
    /// </summary>
    public void SetAlpha(float alpha, float duration = 2f)
    {
        bodyAlpha = alpha;
        handAlpha = alpha;

        BodySpriteRenderer.DOKill(true);
        handSpriteRenderer.DOKill(true);
        WeaponSpriteRenderer?.DOKill(true);

        BodySpriteRenderer.DOFade(alpha, duration);
        handSpriteRenderer.DOFade(alpha, duration);
        WeaponSpriteRenderer?.DOFade(alpha, duration);
    }

    public void Flash(float damage)
    {
        // Zero and positive values flash red and negative ones green: 5 gives red, -5 gives green.
        Flash(damage >= 0 ? Color.red : Color.green);
    }

    public void Flash(Color preferredColor)
    {
        BodySpriteRenderer.DOKill(true);
        handSpriteRenderer.DOKill(true);

        // Each renderer tweens from the flash color back to its current color with the alpha set
        // to the stored target, so the flash ends at the faded alpha.
        var color = BodySpriteRenderer.color;
        color.a = bodyAlpha;

        BodySpriteRenderer.DOColor(color, 0.3f)
                          .From(preferredColor)
                          .SetEase(Ease.InOutQuint);

        color = handSpriteRenderer.color;
        color.a = handAlpha;

        handSpriteRenderer.DOColor(color, 0.3f)
                          .From(preferredColor)
                          .SetEase(Ease.InOutQuint);

        foreach (var auxiliary in auxiliaryRenderers)
        {
            auxiliary.DOKill(true);
            color = auxiliary.color;
            color.a = bodyAlpha;

            auxiliary.DOColor(color, 0.3f)
                     .From(preferredColor)
                     .SetEase(Ease.InOutQuint);
        }
    }

    public void SetColor(Color newColor)
    {
        for (var i = 0; i < allRenderers.Count; i++)
        {
            allRenderers[i].DOKill(true);
            // The hand keeps handAlpha and every other renderer bodyAlpha, so only the RGB of
            // newColor is applied.
            newColor.a = allRenderers[i] == handSpriteRenderer ? handAlpha : bodyAlpha;
            allRenderers[i].color = newColor;
        }
    }

    public void ResetColor()
    {
        for (var i = 0; i < allRenderers.Count; i++)
        {
            allRenderers[i].DOKill(true);
            // Restores the colors recorded in Awake by index, keeping the current stored alphas.
            var newColor = originalColors[i];
            newColor.a = allRenderers[i] == handSpriteRenderer ? handAlpha : bodyAlpha;
            allRenderers[i].color = newColor;
        }
    }

    IEnumerator StareAt(Transform lookTarget, float duration)
    {
        // Runs once per frame until the time is up and ends early if the target is destroyed. It
        // calls the non-forced LookAt, so StopMovement halts turning without ending the coroutine.
        var stopTime = Time.time + duration;

        while (stopTime > Time.time)
        {
            if (!lookTarget)
                yield break;

            LookAt(lookTarget.position);
            yield return null;
        }
    }

    /// <summary>
    /// Clearing CanLookAtTarget blocks new stares and non-forced turns, and animator speed 0
    /// freezes the movement animation.
    /// </summary>
    public void StopMovement()
    {
        CanLookAtTarget = false;
        if (movementAnimator)
        {
            movementAnimator.speed = 0;
        }
    }

    public void StartMovement()
    {
        CanLookAtTarget = true;
        if (movementAnimator)
        {
            movementAnimator.speed = 1;
        }
    }

    public void StopAttack()
    {
        if (attackAnimator)
        {
            attackAnimator.Pause();
        }
    }

    public void StartAttack()
    {
        if (attackAnimator)
        {
            attackAnimator.Play();
        }
    }

    public Sprite[] GetRankWeapons()
    {
        return rankWeapons;
    }

    /// <summary>
    /// Listeners are notified before the hand is checked, so they run even without a hand renderer.
    /// handAlpha follows the new color's alpha, and hand tweens are killed without completing so
    /// they cannot overwrite the new color.
    /// </summary>
    public void ChangeMainColor(Color newColor)
    {
        MainColor = newColor;
        OnNewMainColor?.Invoke(MainColor);
        
        if (!handSpriteRenderer)
        {
            return;
        }

        handAlpha = newColor.a;
        handSpriteRenderer.DOKill();
        handSpriteRenderer.color = MainColor;
    }

    public Transform GetGraphicsContainer()
    {
        return graphics;
    }

    public RectTransform GetUIContainer()
    {
        return uiContainer;
    }
}
