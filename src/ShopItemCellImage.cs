/*
 * Draws the picture for a shop cell, whether it holds an item or a hero, and reacts to the cell's
 * own events. Awake subscribes to data changes and drag start and end, so a dragged cell dims to
 * half alpha and restores afterwards; Start shows the locked sprite on cells that cannot transfer.
 * Heroes can also show a pet sprite, and PetDance plays a short pet animation with a particle box
 * that later calls tear down.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemCellImage : MonoBehaviour {
    #region Private Vars
    [SerializeField] private ShopBaseCell itemCell;
    [SerializeField] private Image itemImage;
    [SerializeField] private Image miniatureImage;
    [SerializeField] private Sprite lockedItem;
    [SerializeField] private Image petImage;

    private GameObject partBoxPat;
    private Animator animPat;
    #endregion

    #region MonoBehaviour
    private void Awake() {
        if (!itemCell) return;
        itemCell.OnCellChanged += SetData;
        itemCell.OnEventBeginDrag += Fade;
        itemCell.OnEventEndDrag += DeFade;
    }

    void Start() {
        if (!itemCell) return;
        if (itemCell.CanTransfer == false)
            SetLocked();
    }

    private void SetData(ShopBaseCell cell) {
        // Chooses by the runtime type of the data; anything else, null included, hides the main
        // image and the miniature.
        if (cell.ShopData is ItemData) {
            SetItem((ItemData)cell.ShopData);
            return;
        } else if (cell.ShopData is HeroDataRework) {
            SetHero((HeroDataRework)cell.ShopData);
            return;
        }

        if (itemImage != null)
            itemImage.color = Color.clear;

        if (miniatureImage)
            miniatureImage.gameObject.SetActive(false);
    }
    #endregion

    #region Public Methods
    public void EmptyVisualSlot() {
        if (itemImage != null)
            itemImage.sprite = null;

        if (itemImage != null)
            itemImage.color = Color.clear;
    }

    public void SetItem(ItemData data) {
        if (itemImage) {
            itemImage.sprite = data.Sprite;
            itemImage.color = Color.white;
        }

        if (miniatureImage) {
            miniatureImage.gameObject.SetActive(true);
            miniatureImage.sprite = data.Sprite;
        }
    }

    public void SetHero(HeroDataRework data) {
        if (itemImage != null)
            itemImage.sprite = data.Sprite;

        if (itemImage != null)
            itemImage.color = Color.white;

        // Without a pet sprite the pet image is made transparent, and PetDance uses that to choose
        // where the particle box goes.
        if (data.PetSprite) {
            petImage.sprite = data.PetSprite;
            petImage.color = Color.white;
        } else
            petImage.color = Color.clear;

        // A new hero clears any particle box and animation left from a previous pet.
        DestroyBoxParticle();
        ForceStopPatAnimation(animPat);
    }

    public void SetSold() {
        if (itemImage != null)
            itemImage.color = Color.clear;

        if (petImage)
            petImage.color = Color.clear;

        if (miniatureImage)
            miniatureImage.gameObject.SetActive(false);

        DestroyBoxParticle();
    }

    public void SetLocked() {
        if (itemImage != null)
            itemImage.sprite = lockedItem;

        if (itemImage != null)
            itemImage.color = Color.white;

        if (miniatureImage)
            miniatureImage.gameObject.SetActive(false);
    }

    public void Fade() {
        var color = Color.white;
        color.a = 0.5f;

        if (itemImage != null)
            itemImage.color = color;
        else
            Debug.LogError("itemImage missing");
    }

    public void DeFade() {
        if (itemImage != null)
            itemImage.color = Color.white;
    }

    public void PetDance() {
        // Returns while an earlier animation is still enabled, so repeated calls within the two
        // seconds do nothing.
        if (animPat && animPat.enabled) return;
        DestroyBoxParticle();

        partBoxPat = Instantiate(ParticleBoxManager.Instance.patParticleBox, transform.position, Quaternion.identity);
        AchievementManager.OnPet?.Invoke();

        // The particle box and animator go on the pet image when it is visible, otherwise on this
        // object; the box takes the prefab's RectTransform scale after reparenting.
        if (petImage.color != Color.clear) {
            partBoxPat.transform.SetParent(petImage.gameObject.transform);
            partBoxPat.transform.position = petImage.gameObject.transform.position;
            animPat = petImage.GetComponent<Animator>();
        } else {
            partBoxPat.transform.SetParent(this.gameObject.transform);
            partBoxPat.transform.position = this.gameObject.transform.position;
            animPat = this.GetComponent<Animator>();
        }
        partBoxPat.transform.localScale = ParticleBoxManager.Instance.patParticleBox.GetComponent<RectTransform>().localScale;
        StartCoroutine(StopPet(animPat));
    }

    public void DestroyBoxParticle() {
        if (partBoxPat)
            Destroy(partBoxPat);
    }

    /// <summary>
    /// Disables the animator and resets rotation and local position so the animated object returns
    /// to its resting pose.
    /// </summary>
    public void ForceStopPatAnimation(Animator anim) {
        if (!anim) return;
        anim.enabled = false;
        anim.transform.rotation = Quaternion.identity;
        anim.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Runs the animator for two seconds, then stops it through ForceStopPatAnimation.
    /// </summary>
    IEnumerator StopPet(Animator anim) {
        anim.enabled = true;
        yield return new WaitForSeconds(2f);
        ForceStopPatAnimation(anim);
    }
    #endregion
}
