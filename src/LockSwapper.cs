/*
 * A toggle button that locks or unlocks the shop seller through ShopSellerController and shows a
 * matching sprite and tooltip key. Press does not flip the local flag; the flag changes only
 * through SetLocked and SetUnlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockSwapper : MonoBehaviour
{
    [SerializeField] Sprite lockedSprite;
    [SerializeField] Sprite unlockedSprite;
    [SerializeField] Image spriteRenderer;
    [SerializeField] TranslatedTooltip translatedTooltip;
    [SerializeField] BounceOnTrigger bounceOnTrigger;
    bool locked;
    public Button Button;
    public static LockSwapper Instance;

    /// <summary>
    /// Each Awake overwrites Instance, so the last one to wake is the one reached statically. The
    /// Button is taken from the parent object.
    /// </summary>
    void Awake() {
        Instance = this;
        Button = transform.parent.GetComponent<Button>();
    }

    public void SetLocked() {
        locked = true;
        spriteRenderer.sprite = lockedSprite;
        translatedTooltip.textKey = "closelock";
    }

    public void SetUnlocked() {
        locked = false;
        spriteRenderer.sprite = unlockedSprite;
        translatedTooltip.textKey = "openlock";
    }

    public void Press() {
        if(locked) {
            ShopSellerController.Instance.Unlock(true);
        }
        else {
            ShopSellerController.Instance.Lock();
        }
        bounceOnTrigger.AnimateBounce(false);
    }

}
