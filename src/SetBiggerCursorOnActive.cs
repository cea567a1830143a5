/*
 * Stores a bigger-cursor option under the PlayerPrefs key BiggerCursor and applies it by swapping
 * the cursor texture and calling GlobalCursor.Instance. The Start coroutine waits frame by frame
 * until GlobalCursor.Instance exists, because both loading and applying the option use it.
 * Toggle() and the UI toggle listener share one path: set state, mirror it to the
 * ToggleController, save, then Refresh.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;

public class SetBiggerCursorOnActive : MonoBehaviour
{
    [SerializeField ]
    public bool    state;
    [SerializeField ]
    private ToggleController toggle;
    [SerializeField]
    private Texture2D bigCursorTexture;
    [SerializeField]
    private Texture2D defaultCursorTexture;

    public Toggle setBigCurtor_Toggle;

    private IEnumerator Start()
    {
        while (GlobalCursor.Instance == null)
        {
            yield return new WaitForEndOfFrame();
        }

        // Runs before the listener is added, so setting isOn here does not call SetToggle.
        LoadOption();

        if (setBigCurtor_Toggle)
        {
            setBigCurtor_Toggle.onValueChanged.AddListener(SetToggle);
        }
    }

    private void OnDestroy()
    {
        if (setBigCurtor_Toggle)
        {
            setBigCurtor_Toggle.onValueChanged.RemoveListener(SetToggle);
        }
    }

    [UsedImplicitly]
    public void Toggle()
    {
        state = !state;
        if (toggle != null)
        {
            toggle.SetState(state);
        }
        SaveOption();
        
        Refresh();
    }
    private void SetToggle(bool value)
    {
        state = value;
        if (toggle != null)
        {
            toggle.SetState(state);
        }
        SaveOption();
        
        Refresh();
    }

    private void Refresh()
    {
        Texture2D newCursor = state ? bigCursorTexture : defaultCursorTexture;
        // With no texture for the chosen state, this returns before ToggleCursorSize, leaving
        // GlobalCursor unchanged.
        if (newCursor == null)
            return;
        
        Vector2 hotSpot = new Vector2(0, 0);
        // Resets to the system cursor first, then sets the new texture with its hotspot at the
        // top-left corner.
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        Cursor.SetCursor(newCursor, hotSpot, CursorMode.Auto);

        ToggleCursorSize(state);
    }

    public void SaveOption()
    {
        PlayerPrefs.SetInt("BiggerCursor", state ? 1 : 0);
    }

    public void LoadOption()
    {
        // The current state is the default, so the Inspector value applies until the option is
        // first saved.
        state = PlayerPrefs.GetInt("BiggerCursor", state ? 1 : 0) == 1;

        if (setBigCurtor_Toggle)
        {
            setBigCurtor_Toggle.isOn = state;
        }

        if (toggle != null)
        {
            toggle.SetState(state);
        }
        
        Refresh();
        // Refresh may return early when a texture is missing, so GlobalCursor is still updated
        // here.
        ToggleCursorSize(state);
    }

    public void ToggleCursorSize(bool bigSize)
    {
        GlobalCursor.Instance.SetBigCursor(bigSize);
    }
}
