/*
 * Shows a banner only outside the tutorial and while no hero other than "king" has left level 1.
 * On start it scales up by a factor that grows with the map layer, and calls a shake helper. Hide
 * sets a flag that fades the image and its child text a little every frame, and Update deactivates
 * the object once the image is almost transparent.
 */
using DG.Tweening;
using BRAVETOR.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialMaw : MonoBehaviour
{
    bool hideIt;

    /// <summary>
    /// Hidden in the tutorial, and also once any hero other than "king" is above level 1, so
    /// it only appears for a fresh party.
    /// </summary>
    void Start()
    {
        if (WickedSaveManager.CurrentGameMode == GameModeKeys.Tutorial)
        {
            gameObject.SetActive(false);
        }
        else
        {
            foreach (var hero in PartyData.Instance.HeroesRework)
            {
                if (hero && hero.Level != 1 && hero.Name.ToLower() != "king")
                {
                    if (gameObject)
                    {
                        gameObject.SetActive(false);
                    }
                    return;
                }
            }
        }

        // Grows by 1/20 of the current layer over one second; on layer 4 the scale becomes 1.2
        // times its starting value.
        transform.DOScale(transform.localScale * (1 + (float)(MapGlobalInfo.GetCurrentLayer() / 20f)),1);

        HelperExtras.Shake(1f, 1f, 0.2f);

    }

    void Update()
    {
        if (hideIt)
        {
            var image = GetComponent<Image>();
            var text = GetComponentInChildren<TextMeshProUGUI>();
            if (image)
            {
                var color = Color.white;
                var textColor = text.color;
                // Each frame keeps 95% of the alpha, for example 1, then 0.95, then 0.9025, so the
                // fade eases out at a speed tied to frame rate. The image color is reset to white
                // with that alpha.
                color.a = Mathf.Lerp(image.color.a, 0, 0.05f);
                textColor.a = Mathf.Lerp(textColor.a, 0, 0.05f);
                image.color = color;
                text.color = textColor;
                // Roughly ninety frames after starting from full alpha, this threshold is crossed,
                // and the object is deactivated with the flag cleared.
                if (image.color.a <= 0.01f)
                {
                    color.a = 0;
                    image.color = color;
                    text.color = textColor;
                    hideIt = false;
                    this.gameObject.SetActive(false);
                }

            }
        }
    }

    public void Hide()
    {
        // Only starts the fade while the image is still visible, so hiding an already faded banner
        // does nothing.
        if (GetComponent<Image>().color.a > 0.01f)
        {
            hideIt = true;
        }
    }
}
