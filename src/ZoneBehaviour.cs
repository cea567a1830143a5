/*
 * Runs one zone button on the world map. After a frame it shows a lock or crown for the status
 * ZonesManager reports, and it lets the player pick a zone or step left and right between zones.
 * Zones are read as sibling transforms under one parent, so a step goes to the neighbouring child
 * and stops at a locked one. Every instance shares two statics: a cooldown flag and the last
 * picked zone, which keeps acting as the place navigation starts from after focus moves to the
 * continue button.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Lean.Localization;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

public class ZoneBehaviour : MonoBehaviour
{
    [SerializeField]
    GameObject lockSprite;
    [SerializeField]
    GameObject selectionArrow;
    [SerializeField]
    GameObject victoryCrown;
    [SerializeField]
    private bool forceOpen = false;

    public ZoneData Data;

    public bool ZoneIsRight;

    public ZoneStates ZoneState;

    Button myBtn;
    WorldManager manager;
    /// <summary>
    /// Every zone hears the same press. Once one zone has moved the selection, the zone it moved to
    /// returns early here until the 0.1 s cooldown ends, so one press moves only one step.
    /// </summary>
    private static bool canNavigate = true;

    /// <summary>
    /// Focus usually sits on the continue button, so this remembers which zone left and right
    /// navigation starts from.
    /// </summary>
    public static ZoneBehaviour selectedZoneBuffer;

    void Awake()
    {
        manager = GetComponentInParent<WorldManager>();
        myBtn = GetComponent<Button>();
        // A click only moves focus to the continue button; it does not call SelectZone.
        myBtn.onClick.AddListener(SelectContinueButton);
    }

    IEnumerator Start()
    {
        // Waits one frame so other objects, such as ZonesManager setting its Instance, can finish
        // setting up before the status is read.
        yield return null;

        if(forceOpen)
        {
            SetState(ZoneStates.Unlocked);
        }

        SetState(ZonesManager.Instance.GetZoneStatus(Data));

        yield return new WaitForEndOfFrame();

        // With a gamepad, the zone that starts focused is picked at once and becomes the
        // navigation source while focus goes to the continue button.
        if (EventSystem.current.currentSelectedGameObject == gameObject && Gamepad.current != null)
        {
            SelectZone();
            SelectContinueButton();
            selectedZoneBuffer = this;
        }
    }

    private void SelectContinueButton()
    {
        EventSystem.current.SetSelectedGameObject(ContinueGame.ContinueButton.gameObject);
    }

    void OnEnable()
    {
        InputManager.PlayerControls.UI.NavigateZoneRight.performed += NavigateToRightZone;
        InputManager.PlayerControls.UI.NavigateZoneLeft.performed += NavigateToLeftZone;
    }

    void OnDisable()
    {
        InputManager.PlayerControls.UI.NavigateZoneRight.performed -= NavigateToRightZone;
        InputManager.PlayerControls.UI.NavigateZoneLeft.performed -= NavigateToLeftZone;
        // Disabling stops a running cooldown coroutine, so the shared flag is reset here to keep
        // navigation from staying blocked.
        canNavigate = true;
    }

    private void NavigateToLeftZone(InputAction.CallbackContext context)
    {
        if (!canNavigate) return;
        if (EventSystem.current.currentSelectedGameObject == gameObject || selectedZoneBuffer == this)
        {
            // Example: the zone at child index 2 looks at child 1, and the zone at index 0 has no
            // left neighbour.
            int siblingIndex = this.transform.GetSiblingIndex() - 1;

            // Checar se o index da esquerda existe
            if (siblingIndex < 0)
                return;

            Transform action = transform.parent.transform.GetChild(siblingIndex);

            // Checar se a zona da esquerda é desbloqueada
            if (action.GetComponent<ZoneBehaviour>().ZoneState == ZoneStates.Locked)
                return;

            // The new zone holds focus only briefly: SelectZone makes it the navigation source,
            // then the cooldown starts and focus moves on to the continue button.
            EventSystem.current.SetSelectedGameObject(action.gameObject);
            action.GetComponent<ZoneBehaviour>().SelectZone();
            StartCoroutine(ResetNavigationCooldown());
            SelectContinueButton();
        }
    }

    private void NavigateToRightZone(InputAction.CallbackContext context)
    {
        if (!canNavigate) return;
        if (EventSystem.current.currentSelectedGameObject == gameObject || selectedZoneBuffer == this)
        {
            // Example: with 5 children the last zone is at index 4, so 5 fails this bound and
            // nothing moves.
            int siblingIndex = this.transform.GetSiblingIndex() + 1;

            // Checar se o index da direita existe
            if (siblingIndex >= this.transform.parent.childCount)
                return;

            Transform action = transform.parent.transform.GetChild(siblingIndex);

            // Checar se a zona da direita é desbloqueada
            if (action.GetComponent<ZoneBehaviour>().ZoneState == ZoneStates.Locked)
                return;

            EventSystem.current.SetSelectedGameObject(action.gameObject);
            action.GetComponent<ZoneBehaviour>().SelectZone();
            StartCoroutine(ResetNavigationCooldown());
            SelectContinueButton();
        }
    }

    private IEnumerator ResetNavigationCooldown()
    {
        canNavigate = false;
        yield return new WaitForSeconds(0.1f);
        canNavigate = true;
    }

    public void SelectZone()
    {
        // A locked zone only plays the error sound and leaves the previous zone selected.
        if (ZoneState == ZoneStates.Locked)
        {
            AudioMenuOpener.Play(global::Data.SoundType.Error);
            return;
        }

        if (GetComponent<AlertIconEntity>())
            GetComponent<AlertIconEntity>().AlertRemover();
        selectedZoneBuffer = this;

        selectionArrow.SetActive(true);
        manager.SetActiveZone(this);
    }

    public void DeselectZone()
    {
        selectionArrow.SetActive(false);
    }

    /// <summary>
    /// Hides all three markers first, then shows the lock for Locked or the crown for Beaten.
    /// Unlocked shows neither, and the arrow always starts hidden.
    /// </summary>
    void SetState(ZoneStates state)
    {
        ZoneState = state;
        selectionArrow.SetActive(false);
        victoryCrown.SetActive(false);
        lockSprite.SetActive(false);

        switch (state)
        {
            case ZoneStates.Locked:
                lockSprite.SetActive(true);
                break;
            case ZoneStates.Beaten:
                victoryCrown.SetActive(true);
                break;
        }
    }
}
