/*
 * Static registry of enabled HotkeyControllers. It is used to show or hide every hotkey hint at
 * once and to collect registered hotkey objects of a given type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HotkeyManager : MonoBehaviour
{
    private static List<HotkeyController> registeredHotkeys = new List<HotkeyController>();

    /// <summary>
    /// Only the first instance survives, and later ones destroy their GameObject. The registry is
    /// static, so it works without any instance.
    /// </summary>
    private static HotkeyManager Instance;

    private void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    public static void AddHotkeyObject(HotkeyController hotkeyObject)
    {
        registeredHotkeys.Add(hotkeyObject);
    }

    public static void RemoveHotkeyObject(HotkeyController hotkeyObject)
    {
        registeredHotkeys.Remove(hotkeyObject);
    }

    public static void ShowHotkeyObjects(GameObject activateObject)
    {
        foreach (var obj in registeredHotkeys)
        {
            obj.CanReceiveActive(activateObject);
        }
    }

    public static void HideHotkeyObjects()
    {
        foreach (var obj in registeredHotkeys)
        {
            obj.AbortActiveHotkeys();
        }
    }

    public static List<T> GetHotkeysOfType<T>() where T : UnityEngine.Object
    {
        // Objects that are not of type T are dropped, and results keep registration order.
        return registeredHotkeys.Select(x => x.HotkeyObject as T).Where(x => x != null).ToList();
    }
}
