using DG.Tweening;
using System.Collections;
using UnityEngine;

/// <summary>
/// Boulder lying on the ground that a cyclops can pick up. When triggered it runs endingSkill, and
/// it can trigger itself after autoTriggerTimer.
/// </summary>
public class CyclopsBoulderController : MonoBehaviour
{
    public EntityController EntityController;
    public SpriteRenderer SpriteRenderer;
    public bool IsRock = true;
    public bool IsFragile;
    public bool IsGrabbed;
    public bool IsPerfect;

    [SerializeField]
    private float autoTriggerTimer = -1; // Call Trigger automatically after X seconds in the world
    [SerializeField]
    private BaseSkill endingSkill = null; // Skill to be executed when the boulder is triggered

    public System.Action onGrab;

    private Coroutine autoTriggerCoroutine;
    private SkinController skinController;

    private void Awake()
    {
        // Only boulders tagged "original" change their sprite to the skin when their team changes.
        if (!EntityController.IsOfTag("original"))
        {
            return; // If the entity is not originally a boulder, don't bother listening to a skins
        }

        skinController = GetComponent<SkinController>();

        if (!skinController)
        {
            return; // The CyclopsBoulder does not have a Skin Controller
        }

        EntityController.OnChangeTeam += (newTeam, overrideOriginal) => { SpriteRenderer.sprite = skinController.GetSprite(); };
    }

    private void Start()
    {
        StartAutoTrigger();
    }

    public void StartAutoTrigger()
    {
        // Zero or a negative value, the default -1, turns auto-triggering off.
        if (autoTriggerTimer > 0)
        {
            autoTriggerCoroutine = StartCoroutine(AutoTrigger());
        }
    }

    public ProjectileTargeter GetTargeter()
    {
        // Choose the targeter depending on if the boulder is a rock or not
        return IsRock ? new PenetrationTargeter() : new SingleTargeter();
    }

    public void Grabbed()
    {
        if (autoTriggerCoroutine != null)
        {
            StopCoroutine(autoTriggerCoroutine);
        }

        IsGrabbed = true;
        // The grabbed boulder is hidden. The loader or projectile shows it again when it is
        // dropped or lands.
        gameObject.SetActive(false);
        onGrab?.Invoke();
    }

    private IEnumerator AutoTrigger()
    {
        yield return new WaitForSeconds(autoTriggerTimer);
        Trigger();
    }

    public void Trigger()
    {
        // Durable boulders stay marked as grabbed, so no loader will pick them up again.
        IsGrabbed = !IsFragile; // Fragile rocks can be grabbed again after they hit an enemy or the ground. Durable rocks never can :/
        endingSkill?.TrySkill(out var _);
    }
}
