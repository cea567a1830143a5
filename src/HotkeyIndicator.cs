/*
 * Keeps an image showing the sprite for hotkeyType. It refreshes on each device change while
 * enabled and hides the image when InputManager returns no sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class HotkeyIndicator : MonoBehaviour
{
    [SerializeField] private HotkeyType hotkeyType;
    [SerializeField] private Image      hotkeyImage;

    private void OnEnable()
    {
        InputManager.OnDeviceChange += UpdateIcon;
        UpdateIcon(InputManager.LastDeviceUsed);
    }

    private void OnDisable()
    {
        InputManager.OnDeviceChange -= UpdateIcon;
    }

    /// <summary>
    /// The device argument is ignored; the sprite is looked up again for the current hotkeyType.
    /// </summary>
    private void UpdateIcon(DeviceType newDevice)
    {
        var sprite = InputManager.GetHotKeySprite(hotkeyType);
        if (sprite == null)
        {
            hotkeyImage.gameObject.SetActive(false);
            return;
        }
        
        hotkeyImage.sprite = sprite;
        hotkeyImage.gameObject.SetActive(true);
    }

    public void SetHotkey(HotkeyType hotkey)
    {
        hotkeyType = hotkey;
        UpdateIcon(InputManager.LastDeviceUsed);
    }
}
