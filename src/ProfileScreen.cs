/*
 * Controls a single profile panel. Open shows it over several frames, and the UI Cancel input
 * action hides it. Other code can subscribe to OnOpenProfileScreen to react once the panel is
 * open.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using UnityEngine.InputSystem;

public class ProfileScreen : MonoBehaviour
{
    public static ProfileScreen instance;
    [SerializeField] private GameObject Panel;
    [SerializeField] private TextMeshProUGUI PlayerNickNameTxt;
    [SerializeField] private TextMeshProUGUI LevelTxt;
    [SerializeField] private TextMeshProUGUI LevelProgressTxt;
    [SerializeField] private TextMeshProUGUI DuelRunsTxt;
    [SerializeField] private TextMeshProUGUI CompletedQuestTxt;
    [SerializeField] private TextMeshProUGUI NormalGameRunsTxt;
    [SerializeField] private Slider SliderLevelProgress;
    [SerializeField] private Image PlayerIcon;


    public static Action OnOpenProfileScreen;

    private void Awake()
    {
        // A later duplicate removes only this component, leaving its GameObject, and the first
        // instance is kept.
        if (instance != null)
        {
            Destroy(this);
            return;
        }
        instance = this;
    }
    void Start() 
    {
        // Subscribed in Start and removed in OnDestroy, so Cancel hides the panel for as long as
        // this component exists, even while the panel is already hidden.
        InputManager.PlayerControls.UI.Cancel.performed += CloseWithEsc;
    }

    private void OnDestroy()
    {
        InputManager.PlayerControls.UI.Cancel.performed -= CloseWithEsc;
    }

    private void CloseWithEsc(InputAction.CallbackContext context)
    {
        Panel.gameObject.SetActive(false);
    }

    public void Open()
    {
        StartCoroutine(OpenRoutine());
    }

    private IEnumerator OpenRoutine()
    {
        // Each step waits for the end of a frame: first the panel is activated, then its
        // NavigationManager starts navigation, and only then do listeners hear that the screen is
        // open.
        yield return new WaitForEndOfFrame();
        Panel.SetActive(true);
        yield return new WaitForEndOfFrame();
        Panel.GetComponent<NavigationManager>().ActivateNavigation();
        yield return new WaitForEndOfFrame();
        OnOpenProfileScreen?.Invoke();
    }
}
