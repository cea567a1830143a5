/*
 * Shows a faded preview of at most nine entries: either the shop's tokens with their counts or the
 * bag's items. The preview is rebuilt from scratch whenever the chosen source reports a change
 * while enabled.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BagMiniPreview : MonoBehaviour
{
    [SerializeField] bool showTokens = true;

    [SerializeField] Image previewBase;
    [SerializeField] Transform previewParent;
    bool disablePreview = false;

    /// <summary>
    /// showTokens picks both the data source and the event subscribed to. OnDisable unsubscribes by
    /// the same flag, so the flag must not change while the object is enabled.
    /// </summary>
    void OnEnable() {
        if(showTokens) {
            Refresh();
            ShopData.Instance.OnTokensChange += Refresh;
            return;
        }

        Refresh();
        BagData.Instance.OnBagItemsChange += Refresh;
    }

    void OnDisable() {
        if(showTokens) {
            ShopData.Instance.OnTokensChange -= Refresh;
            return;
        }

        BagData.Instance.OnBagItemsChange -= Refresh;
    }

    void Refresh() {
        // Destroy is deferred to the end of the frame, so destroying children while iterating the
        // transform does not disturb the loop.
        foreach(Transform previewObj in previewParent) {
            Destroy(previewObj.gameObject);
        }
        if(disablePreview) {
            return;
        }
        if(showTokens) {
            RefreshTokens();
            return;
        }
        RefreshItems();
    }

    void RefreshTokens() {
        List<(SynergyData item, int quantity)> tokens = ShopData.Instance.GetTokens();

        for(int i = 0; i < tokens.Count && i < 9; i++) {
            var (item, quantity) = tokens[i];
            CreatePreview(item.Sprite, item.Color, quantity);
        }
    }

    void RefreshItems() {
        List<ItemData> items = BagData.Instance.GetBagItems();

        // Null slots are skipped but still use up one of the nine, so nine slots with one null
        // give eight previews.
        for(int i = 0; i < items.Count && i < 9; i++) {
            ItemData item = items[i];
            if(item == null) {
                continue;
            }
            CreatePreview(item.Sprite, Color.white, 0);
        }
    }

    private void CreatePreview(Sprite image, Color color, int quantity) {
        Image imageBase = Instantiate(previewBase, previewParent);
        imageBase.sprite = image;
        imageBase.color = color;
        imageBase.SetAlpha(0.35f);

        imageBase.gameObject.SetActive(true);
        var textTmp = imageBase.GetComponentInChildren<TMP_Text>();
        textTmp.text = string.Format("x{0}", quantity);
        // Item previews pass a quantity of 0, so only token previews show an xN count.
        textTmp.gameObject.SetActive(quantity > 0);
    }
}
