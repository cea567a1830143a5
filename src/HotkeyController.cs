/*
 * Shows and hides the hotkey hint for an IHotkeyObject on the same GameObject. While enabled, a
 * controller that has such an object registers with HotkeyManager. The manager calls
 * CanReceiveActive to show hints and AbortActiveHotkeys to hide them. A single hotkeyVisual is
 * used when it is set; otherwise a mouse image or a gamepad image is chosen by the current device.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class HotkeyController : MonoBehaviour
{
    [SerializeField] private GameObject hotkeyVisual;
    [SerializeField] private GameObject hotKeyImage;
    [SerializeField] private GameObject hotKeyMouseImage;

    public IHotkeyObject   HotkeyObject;
    private Image          hotkeySprite;

    private void Awake()
    {
        // An unset hotkeyVisual is only logged outside classic scenes.
        if (hotkeyVisual == null && !ClassicTooltips.IsClassicScene(gameObject.scene))
        {
            print(gameObject.name + " NEEDS TO SET NEW HOTKEY");
        }

        HotkeyObject   = GetComponent<IHotkeyObject>();
    }

    private void Start()
    {
        // Hints start out hidden.
        AbortActiveHotkeys();
    }

    private void OnEnable()
    {
        if (HotkeyObject != null)
        {
            HotkeyManager.AddHotkeyObject(this);
        }
    }

    private void OnDisable()
    {
        // Removal also runs for a controller that was never added, and List.Remove then does
        // nothing.
        HotkeyManager.RemoveHotkeyObject(this);
    }

    /// <summary>
    /// Shows the hint only when the ShopHotkeys option is on and HotkeyObject accepts the selected
    /// object. HotkeyManager reaches only registered controllers, and those had a HotkeyObject when
    /// they registered.
    /// </summary>
    public void CanReceiveActive(GameObject selectedObject)
    {
        if (!PauseGenericToogleOption.GetOption(PauseGenericToogleOption.ShopHotkeys))
        {
            return;
        }
        if (!HotkeyObject.HotkeyCanReceive(selectedObject))
            return;

        if (hotkeyVisual != null)
        {
            hotkeyVisual.SetActive(true);
        }
        else if ((ClassicInput.Active ? !InputManager.IsLastDeviceGamepad : InputManager.IsMouseActive))
        {
            if (hotKeyMouseImage)
            {
                hotKeyMouseImage.SetActive(true);
            }
        }
        else
        {
            if (hotKeyImage)
            {
                hotKeyImage.SetActive(true);
            }
        }
    }

    public void AbortActiveHotkeys()
    {
        if (hotkeyVisual != null)
        {
            hotkeyVisual.SetActive(false);
        }
        else
        {
            if (hotKeyImage)
            {
                hotKeyImage.SetActive(false);
            }

            if (hotKeyMouseImage)
            {
                hotKeyMouseImage.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Logs the name of every HotkeyController that has no hotkeyVisual, including inactive ones.
    /// </summary>
    private void FindAllUnset()
    {
        FindObjectsByType<HotkeyController>(FindObjectsInactive.Include, FindObjectsSortMode.None)
            .OfType<HotkeyController>()
            .Where(x => x.hotkeyVisual == null)
            .ForEach(x => {
            print(x.gameObject.name);    
        });
    }
}
