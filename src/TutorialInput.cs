/*
 * Shows a hint sprite only outside duel mode on layer 0, and destroys itself otherwise. The sprite
 * swaps between mouse and controller art whenever InputManager reports a mode change. Hide fades
 * it out over four seconds and then destroys the object.
 */
using DG.Tweening;
using UnityEngine;

public class TutorialInput : MonoBehaviour
{
    [SerializeField]
    private Sprite mouseImage, controllerImage;

    /// <summary>
    /// Set by the first Hide call, so later calls return early instead of starting a second fade.
    /// </summary>
    private bool startHideFlag;

    SpriteRenderer sprite;

    private void Awake()
    {
        sprite = GetComponent<SpriteRenderer>();
    }

    private void OnEnable()
    {
        InputManager.OnMouseModeChange += ChangeImage;
    }

    private void OnDisable()
    {
        InputManager.OnMouseModeChange -= ChangeImage;
    }

    private void Start()
    {
        if (!DuelProgressManager.IsGameModeDuel && MapGlobalInfo.IsLayer0())
        {
            ChangeImage(InputManager.IsMouseActive);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void Hide()
    {
        if (startHideFlag)
            return;

        startHideFlag = true;

        sprite.DOFade(0, 4f).OnComplete(() =>
        {
            Destroy(this.gameObject);
        });
    }

    private void ChangeImage(bool isMouse)
    {
        sprite.sprite = isMouse ? mouseImage : controllerImage;
    }
}
