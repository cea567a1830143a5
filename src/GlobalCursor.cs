/*
 * Draws a software cursor. Awake keeps the first instance across scene loads, destroys later
 * copies and hides the system cursor. Each frame it moves the parent image to the mouse pixel
 * position and shows either the normal or the big image. The static VirtualVisible flag shows or
 * hides the whole cursor.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class GlobalCursor : MonoBehaviour
{
    public static GlobalCursor Instance;
    public static bool VirtualVisible = true;

    [SerializeField] RectTransform ParentImage;
    [SerializeField] Image cursorImage, bigCursorImage; // A imagem que segue o cursor
    [SerializeField] bool useBigCursor;

    void Awake()
    {
        // Singleton pattern
        if (Instance == null)
            Instance = this;
        else
        {
            Destroy(gameObject);
        }

        // Escondendo o cursor real
        Cursor.visible = false;

        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        // Without a mouse device the cursor keeps its last position and visibility.
        if (cursorImage == null || Mouse.current == null)
            return;

        // Obtém a posição exata do mouse em pixels
        Vector2 mousePosition = Mouse.current.position.ReadValue();

        // Atualiza diretamente a posição
        ParentImage.position = mousePosition;

        if (useBigCursor)
        {
            bigCursorImage.gameObject.SetActive(true);
            cursorImage.gameObject.SetActive(false);
        }
        else
        {
            bigCursorImage.gameObject.SetActive(false);
            cursorImage.gameObject.SetActive(true);
        }

        ParentImage.gameObject.SetActive(VirtualVisible);
    }

    public void SetBigCursor(bool value)
    {
        useBigCursor = value;
        // The choice is saved as 1 or 0 under "BiggerCursor" and is read back only by
        // LoadCursorPreference.
        PlayerPrefs.SetInt("BiggerCursor", value ? 1 : 0);
    }

    public void LoadCursorPreference()
    {
        // A missing key defaults to 0, which keeps the normal cursor.
        useBigCursor = (PlayerPrefs.GetInt("BiggerCursor", 0) == 1);
    }
}
