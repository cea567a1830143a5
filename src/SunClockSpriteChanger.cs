/*
 * Swaps an entity's body sprite, weapon sprite and main colour to match the sun clock's time. The
 * clock is cached in Awake because OnEnable, which subscribes to its changes, runs right after.
 * Start sets the shadow flag from the team and applies the current time once. Each change maps the
 * time to a skin key and reads all three graphics from the current skin data.
 */
using UnityEngine;

public class SunClockSpriteChanger : MonoBehaviour
{
    private SunClockManager sunCLock;
    private EntityController entityController;
    private GraphicsContainer graphicsContainer;
    private AttributeController attributeController;
    private SkinController skinController;
    private bool isShadow;

    private void Awake()
    {
        this.skinController = this.gameObject.GetComponentPlugged<SkinController>();
        this.entityController = this.gameObject.GetComponentPlugged<EntityController>();
        this.graphicsContainer = this.gameObject.GetComponentPlugged<GraphicsContainer>();
        this.attributeController = this.gameObject.GetComponentPlugged<AttributeController>();
        this.sunCLock = SunClockManager.Instance;
    }

    private void Start()
    {
        // Set before the first ChangeSprite in Start so the skin lookups get the right variant.
        this.isShadow = this.entityController.OriginalTeam != 1;
        this.ChangeSprite(this.sunCLock.GetSunTime());
    }

    private void OnEnable() => this.sunCLock.OnSunTimeChange += new System.Action<int>(this.ChangeSprite);

    private void OnDisable() => this.sunCLock.OnSunTimeChange -= new System.Action<int>(this.ChangeSprite);

    private void ChangeSprite(int mode)
    {
        // 0 maps to Sun, 2 to Moon, and any other value to Meh.
        switch (mode)
        {
            case 0:
                this.SetSkin("Sun");
                break;
            case 2:
                this.SetSkin("Moon");
                break;
            default:
                this.SetSkin("Meh");
                break;
        }
    }

    private void SetSkin(string key)
    {
        SkinData skinData = this.skinController.GetSkinData();
        // During the April Fools event only the body sprite is left alone; the weapon and colour
        // still change.
        if (EventSetter.Instance.Event != EventOptions.AprilFools)
            this.graphicsContainer.BodySpriteRenderer.sprite = skinData.GetExtraSkin("TheSun_" + key, this.isShadow);
        // The weapon key appends the level plus one; e.g. Sun at level 0 gives Weapon_Sun1.
        this.graphicsContainer.WeaponSpriteRenderer.sprite = skinData.GetExtraSkin(string.Format("Weapon_{0}{1}", (object) key, (object) (this.attributeController.GetLevel() + 1)), this.isShadow);
        this.graphicsContainer.ChangeMainColor(skinData.GetColor("TheSun_" + key, this.isShadow));
    }
}
