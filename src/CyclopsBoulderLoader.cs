using System.Collections;
using UnityEngine;

/// <summary>
/// Lets a cyclops hold one boulder at a time. It picks boulders up on contact, hands them to the
/// fired projectile, and drops them where it dies.
/// </summary>
public class CyclopsBoulderLoader : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer boulderSprite = default;
    [SerializeField]
    private SmartShootEffect smartShootEffect = default;
    [SerializeField]
    private CyclopsBoulderController startingBoulder = default; // The boulder that should be spawned and loaded at the start
    [SerializeField]
    private float initialLoadDelay = 1f; // How long to wait before plucking an initial boulder from the ground
    [SerializeField]
    private ManualSwitchLegoSkill manualSwitch = default; // Block pausing while the CyclopsBoulder is loaded
    [SerializeField]
    private BaseSkill multiplyStrSkill = default; // Skill executed each time a boulder is picked up

    private EntityController entityController;
    private GraphicsContainer graphicsContainer;
    private CyclopsBoulderController loadedBoulder;
    private Health health;
    private Collider2D boulderCollider2D; // Used to prevent the Cyclop from running into the boulder and picking it up again

    // Whether or not this Cyclops controller is currently holding a boulder
    public bool IsLoaded => loadedBoulder;

    private void Awake()
    {
        entityController = gameObject.GetComponentPlugged<EntityController>();
        health = gameObject.GetComponentPlugged<Health>();
        graphicsContainer = gameObject.GetComponentPlugged<GraphicsContainer>();
        boulderCollider2D = GetComponent<Collider2D>();

        // Each fired projectile takes the loaded boulder through ThrowBoulder.
        smartShootEffect.OnProjectileFire += ThrowBoulder;
        health.OnDiedEvent += DropBoulder;
    }

    private IEnumerator Start()
    {
        // Some objects need to be initiated, I don't wanna bother making this system priority
        yield return new WaitForSeconds(initialLoadDelay);

        // Create a boulder at the start and pick it up immediately
        PickBoulder(Instantiate(startingBoulder));
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        CheckCollision(other);
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        CheckCollision(other);
    }

    private void CheckCollision(Collider2D other)
    {
        // Return if we don't have anything with a boulder controller
        if (!other.gameObject.TryGetComponent<CyclopsBoulderController>(out var boulder))
        {
            return;
        }

        // Both Enter and Stay call this, so a boulder the cyclops is already touching gets picked
        // up once the collider is switched back on.
        PickBoulder(boulder);
    }

    private void PickBoulder(CyclopsBoulderController boulder)
    {
        // Boulders that are held, in flight or durable after landing are all refused here.
        if (boulder.IsGrabbed)
        {
            return; // The boulder is already grabbed, no point in trying to grab it again
        }

        // This disables the Collider2D on the cyclops itself, so no new trigger contacts come in
        // until ThrowBoulder switches it back on.
        boulderCollider2D.enabled = false; // Prevent the Cyclops from grabbing another boulder while holding one
        loadedBoulder = boulder;

        // An OriginalTeam of -1 marks a boulder that has never been linked. Boulders already
        // linked keep their first owner.
        if (loadedBoulder.EntityController.OriginalTeam == -1)
        {
            // A boulder is only linked to a controller if it has not been already linked to a different cyclops
            loadedBoulder.EntityController.LinkTeam(entityController);
        }

        // Handles boulder variables and deactivates itself
        loadedBoulder.Grabbed();

        boulderSprite.sprite = loadedBoulder.SpriteRenderer.sprite;
        boulderSprite.material = loadedBoulder.SpriteRenderer.material;
        boulderSprite.gameObject.SetActive(true);

        // Hide the weapon sprite because it overlaps with the boulder weirdly
        graphicsContainer.SetWeaponSprite(null);
        // While the cyclops holds a boulder the manual switch is on. ThrowBoulder turns it off.
        manualSwitch.SetState(true);

        multiplyStrSkill.TrySkill(out _);
    }

    public void ThrowBoulder(SmartProjectile smartProjectile)
    {
        // Set the boulder to the projectile, and we're done
        smartProjectile.GetComponent<CyclopsBoulderProjectile>().SetUp(loadedBoulder);
        // The reference is cleared so DropBoulder on death cannot bring back a boulder that is in
        // flight.
        loadedBoulder = null;

        boulderSprite.gameObject.SetActive(false);

        graphicsContainer.RestoreWeaponSprite();
        manualSwitch.SetState(false);
        boulderCollider2D.enabled = true;
    }

    private void DropBoulder(Health a)
    {
        if (!loadedBoulder)
        {
            return; // There's no boulder to drop
        }

        // Set the position on the ground where we died
        loadedBoulder.transform.position = transform.position;

        // Cyclop is dead, the boulder can be grabbed again
        loadedBoulder.IsGrabbed = false;
        // The dropped boulder goes back to its original team, and its auto trigger starts again.
        loadedBoulder.EntityController.SetTeam(loadedBoulder.EntityController.OriginalTeam);
        loadedBoulder.gameObject.SetActive(true);
        loadedBoulder.StartAutoTrigger();
        loadedBoulder = null;
    }
}
