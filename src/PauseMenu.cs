/*
 * Tracks which pause-layer screen is open (main menu, achievements, compendium or none) and opens
 * or closes the matching singleton screens. The pause input, the Steam overlay callback and losing
 * window focus all lead into Pause or StartedPauseScreen. Pause works as a toggle that closes
 * whichever screen is open. The Started and Closed methods set the state directly.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using BRAVETOR.Utilities;
using Steamworks;

public class PauseMenu : MonoBehaviour
{
    [SerializeField]
    private bool debugMode;

    private MenuState state = MenuState.closed;
    public GameObject optionMenu;

    public static PauseMenu Instance;
    public NavigationManager NavigationManager;

    protected Callback<GameOverlayActivated_t> overlayIsOn;

    public void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private IEnumerator Start()
    {
        // Waits two frames, keeps the option menu active for a single frame so its components
        // initialise, and switches it off before setting its alpha to 1.
        yield return null;
        yield return null;
        optionMenu.gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();
        optionMenu.gameObject.SetActive(false);
        optionMenu.GetComponent<CanvasGroup>().alpha = 1;

        InputManager.PlayerControls.UI.Pause.performed += PauseByJoystick;

        // Without Steam no overlay callback is registered; the pause binding above is hooked
        // either way.
        if (!SteamManager.Initialized) yield break;

        overlayIsOn = Callback<GameOverlayActivated_t>.Create(PauseGameIfSteamOverlayOn);
    }

    private void PauseGameIfSteamOverlayOn(GameOverlayActivated_t callback)
    {
        // The callback's contents are not read, so the pause screen opens on any overlay event
        // while the menu is closed and nothing changes otherwise.
        if (state == MenuState.closed)
        {
            StartedPauseScreen();
        }
    }

    public void PauseByJoystick(InputAction.CallbackContext pressed)
    {
        if (ClassicInput.Active)
        {
            // In classic input mode, while no menu is open, the pause button acts as cancel
            // instead of opening the pause screen.
            if (state == MenuState.closed && InputManager.Instance)
            {
                InputManager.Instance.DispatchCancel();
                return;
            }
        }

        Pause();
    }

    public bool Pause()
    {
        TooltipManager.Instance?.End();

        // From main, achievements or compendium, one press goes straight to closed; only the
        // closed state opens the main menu.
        switch (state)
        {
            case MenuState.closed:
                AudioMenuOpener.Instance.Open();
                state = MenuState.main;
                break;
            case MenuState.main:
                AudioMenuOpener.Instance.Close();
                state = MenuState.closed;
                break;
            case MenuState.achievements:
                AchievementManager.Instance.Hide();
                state = MenuState.closed;
                break;

            case MenuState.compendiumItems:
                CompendiumController.Instance.Hide();
                state = MenuState.closed;
                break;
        }

        // True means a menu is open after this call.
        return state != MenuState.closed;
    }

    public MenuState GetMyState()
    {
        return state;
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (debugMode) return;

        if (!hasFocus)
        {
            TooltipManager.Instance?.End();
        }

        //Had to get rid of core component features due to pause on focus being bugg (Should never use it, steam overlay already takes care of it)
        if (GlobalOptions.PauseOutFocus)
        {
            // With PauseOutFocus on, the pause screen opens on every focus change, gaining focus
            // included, and the state becomes main whatever screen was open.
            StartedPauseScreen();
        }
        else
        {
            if (!hasFocus)
            {
                // Otherwise it opens only when focus is lost during combat, detected by a
                // CombatSpawner instance existing, and no menu is already open.
                if (CombatSpawner.Instance && state == MenuState.closed)
                {
                    StartedPauseScreen();
                }
            }
        }
    }

    public void StartedAchievementScreen()
    {
        // The audio menu is closed before the achievements screen is shown, so the two are not
        // open together.
        AudioMenuOpener.Instance.Close();
        AchievementManager.Instance.Show();
        state = MenuState.achievements;
    }

    public void StartedPauseScreen()
    {
        AudioMenuOpener.Instance.Open();
        state = MenuState.main;
    }

    public void StartedCompendiumScreen()
    {
        AudioMenuOpener.Instance.Close();
        CompendiumController.Instance.Show();
        state = MenuState.compendiumItems;
    }

    public void ClosedAchievementScreen()
    {
        TooltipManager.Instance?.End();

        AchievementManager.Instance.Hide();
        state = MenuState.closed;
    }

    public void ClosedMenuScreen()
    {
        TooltipManager.Instance?.End();

        AudioMenuOpener.Instance.Close();
        state = MenuState.closed;
    }

    public void ClosedCompendiumScreen()
    {
        TooltipManager.Instance?.End();

        CompendiumController.Instance.Hide();
        state = MenuState.closed;
    }
}
