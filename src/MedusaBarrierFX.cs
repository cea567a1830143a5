/*
 * Flashes the barrier sprite whenever the casting bar is shown, as long as the mana shield still
 * has charge. Otherwise the sprite is hidden at once.
 */
using DG.Tweening;
using UnityEngine;

public class MedusaBarrierFX : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private float delay = 2f;
    
    private CastingBar castingBar;
    private MedusaManaShieldBuff shieldBuff;

    private void Awake()
    {
        castingBar = gameObject.GetComponentPlugged<CastingBar>();
        // The shield buff is looked up once in Awake, so it must already be on the BuffController
        // by then.
        castingBar.GetComponent<BuffController>().TryGetBuff(MedusaManaShieldBuff.ID, out BuffBase buff);
        shieldBuff = buff as MedusaManaShieldBuff;
    }

    private void OnEnable()
    {
        castingBar.OnShow += Show;
    }

    private void OnDisable()
    {
        castingBar.OnShow -= Show;
    }

    private void Start()
    {
        Show();
    }

    private void Show()
    {
        if (!shieldBuff.HasCharge)
        {
            spriteRenderer.DOKill();
            spriteRenderer.DOFade(0, 0);
            return;
        }

        spriteRenderer.DOKill();
        // The sprite jumps to full opacity and fades out over delay seconds, 2 by default.
        spriteRenderer.DOFade(0, delay).From(1);
    }
    
    private void DebugShield()
    {
        print(shieldBuff.Print());
    }
}
