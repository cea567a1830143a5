/*
 * Keeps a stack of open UI screens so that only the top screen takes keyboard and gamepad
 * navigation. Enabling a screen adds it to the shared static OpenedScreens list, takes focus from
 * every other listed screen, enables its selectables and selects its initial button. Disabling it
 * removes it from the list and gives focus back to the new top screen a frame later. While a
 * screen has focus, Update tracks selection changes to run hover effects, and handles Escape or
 * the gamepad east button: it first cancels any picked hero, item or token, and otherwise closes
 * the top screen unless that screen is the first one. GoToMainMenu chooses a return-to-menu prompt
 * based on the current base scene.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NavigationManager : MonoBehaviour {

    #region Initial Particules

    [Tooltip("Primeiro botão a ser selecionado ao iniciar a cena.")]
    public GameObject initialSelectedButton;

    [SerializeField] private InputActionAsset inputActions;
    #endregion
    /// <summary>
    /// Marks the root screen. Escape never closes it, and OnlyBaseScreen can only return true when
    /// this flag is set on the single open screen.
    /// </summary>
    public bool FirstNavegationScreen;

    /// <summary>
    /// These selectables are enabled when this screen gains focus and disabled when it loses focus,
    /// so screens behind the top one cannot be reached by navigation. Null entries are skipped.
    /// </summary>
    public List<Selectable> AllSelectableObjects = new List<Selectable>();

    /// <summary>
    /// When the screen is enabled, the first entry is opened. An empty list opens no tab.
    /// </summary>
    public List<Tab> AllTabs = new List<Tab>();

    /// <summary>
    /// Shared by all instances in insertion order. The last element counts as the top screen: it
    /// alone handles Escape, and it gets focus back when another screen closes.
    /// </summary>
    public static List<NavigationManager> OpenedScreens = new List<NavigationManager>();
    /// <summary>
    /// Set by ActivateNavigation and cleared by DeactivateNaviagation. Update does nothing while it
    /// is false.
    /// </summary>
    bool IsNavigating;

    /// <summary>
    /// Static, so deselect effects still reach the previously selected object even if that object
    /// belonged to a different screen.
    /// </summary>
    private static GameObject lastSelected;

    /// <summary>
    /// The active scene name is reduced by ClassicTooltips.BaseScene and then matched. Menu offers
    /// a refresh, Duel First returns at once, and Duel Combat offers only a return that resets the
    /// run. SplashScreen does nothing. Any other scene offers both a reset-and-return button and a
    /// plain return button.
    /// </summary>
    public void GoToMainMenu() {
        //GAMBIARRA DEMAIS
        switch (ClassicTooltips.BaseScene(SceneManager.GetActiveScene().name)) {
            case "Menu":
                WarningManager.SetMessage("LoopWarningAlreadyMenu");
                WarningManager.SetButtonCustom(ReturnMainMenu, "button_menuRefresh", ButtonColor.None);

                break;
            case "Duel First":
                ReturnMainMenu();

                break;
            case "Duel Combat":
                WarningManager.SetMessage("LoopWarningDuelQuitCombat");
                WarningManager.SetButtonCustom(() => {
                    RunStateManager.SetRunReset(true);
                    ReturnMainMenu();
                }, "button_duelResetRun", ButtonColor.None);

                break;
            case "SplashScreen":

                break;
            default:
                WarningManager.SetMessage("LoopWarningDuelQuitShop");
                WarningManager.SetButtonCustom(() => {
                    RunStateManager.SetRunReset(true);
                    ReturnMainMenu();
                }, "button_duelResetRun", ButtonColor.None);
                WarningManager.SetButtonCustom(ReturnMainMenu, "button_genericMenu", ButtonColor.None);
                break;
        }
    }

    /// <summary>
    /// Saves first, then closes the pause menu, and only then asks LevelLoader to load the Menu
    /// scene.
    /// </summary>
    public void ReturnMainMenu() {

        JustSaveButton.StaticSave();
        PauseMenu.Instance.ClosedMenuScreen();
        LevelLoader.Instance.GoToScene("Menu");
    }


    private void Start() {
    }



    /// <summary>
    /// OnActivateEnable listeners run before this screen is added to the stack and focused.
    /// </summary>
    void OnEnable() {
        OnActivateEnable?.Invoke();
        AddToNavigationStackOnEnable();
        if (AllTabs.Count > 0) AllTabs[0].OpenTab();
    }

    void OnDisable() {
        OnActivateDisable?.Invoke();
        RemoveNavigationOnDisable();
    }
    private void OnDestroy() {
        InputManager.PlayerControls.UI.Navigate.performed -= OnNavigatePerformed;
    }

    /// <summary>
    /// If the selection is lost, for example after a click on empty space, the next Navigate input
    /// reselects the initial button. The this == null check catches a destroyed component whose
    /// handler is still subscribed.
    /// </summary>
    private void OnNavigatePerformed(InputAction.CallbackContext context) {
        // Verifica se o objeto e o componente existem
        if (this == null || !gameObject) return;

        // Chama o coroutine apenas se necessário
        if (EventSystem.current != null &&
            EventSystem.current.currentSelectedGameObject == null &&
            gameObject.activeSelf &&
            gameObject.activeInHierarchy) {
            InputManager.Instance.StartCoroutine(SetInitialSelectedButton());
        }
    }

    /// <summary>
    /// Returns true only when nothing is picked in the party, shop or token displays, the side
    /// tooltip panel is hidden, and exactly one screen is open and it is the first navigation
    /// screen.
    /// </summary>
    public static bool OnlyBaseScreen() {

        if (PartyHero.currentPicked) return false;
        if (ShopHero.currentPicked) return false;
        if (PartyItem.currentPicked) return false;
        if (ShopItem.currentPicked) return false;
        if (ShopTokenDisplay.currentPicked) return false;
        if (SideToolTipManager.Instance && SideToolTipManager.Instance.Panel.activeInHierarchy) return false;

        if (OpenedScreens.Count == 1 && OpenedScreens[0].FirstNavegationScreen) return true;

        return false;
    }

    public void SetNavigate(GameObject who) {
        EventSystem.current.SetSelectedGameObject(who);
    }

    void Update() {

        if (EventSystem.current == null) return;

        if (!IsNavigating || !EventSystem.current.isActiveAndEnabled) return;

        //TOOLTIP
        GameObject currentSelectedObject = EventSystem.current.currentSelectedGameObject;
        // A change of selection deselects the old object right away and starts the delayed select
        // effects on the new one.
        if (currentSelectedObject != lastSelected) {
            DeSelect(lastSelected);
            lastSelected = currentSelectedObject;
            OnObjectSelected(currentSelectedObject);
        }
        //END TOOLTIP

        if (blockESC) {
            return;
        }

        // Each HasPicked call cancels a pick and consumes the press, so one press undoes only one
        // pick. Closing happens only on the top, non-first screen. CloseBtn is used when set so
        // that the button's own close logic runs; otherwise deactivating the object triggers
        // OnDisable, which removes the screen from the stack.
        if (InputManager.EscapePressed() || (Gamepad.current != null && Gamepad.current.buttonEast.wasPressedThisFrame)) {
            if (HasPickedTokenItem()) return;
            if (HasPickedHeroShopHero()) return;
            if (HasPickedHero()) return;
            if (HasPickedPartyItem()) return;
            if (HasPickedShopItem()) return;
            if (OpenedScreens[OpenedScreens.Count - 1] != this) return;
            if (FirstNavegationScreen) return;
            if (CloseBtn) {
                CloseBtn.onClick?.Invoke();
                return;
            }


            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The picked reference is saved before Unpick so its state can still be read afterwards. Input
    /// states are cleared now, and that saved state is added back at the end of the frame by
    /// Reselect.
    /// </summary>
    public bool HasPickedHero() {
        if (PartyHero.currentPicked != null) {

            var rememberData = PartyHero.currentPicked;
            PartyHero.currentPicked.Unpick();
            InputManager.Instance.ClearStates();
            StartCoroutine(Reselect(rememberData.GetMyState()));

            return true;
        }
        return false;
    }

    /// <summary>
    /// Waiting until the end of the frame makes the restored state arrive after the ClearStates
    /// call made earlier in the same frame.
    /// </summary>
    IEnumerator Reselect(InputStateBase selc) {
        yield return new WaitForEndOfFrame();
        InputManager.AddState(selc);
    }

    /// <summary>
    /// Follows the same unpick, clear and restore pattern as HasPickedHero, for shop heroes.
    /// </summary>
    public bool HasPickedHeroShopHero() {
        if (ShopHero.currentPicked != null) {

            var rememberData = ShopHero.currentPicked;
            ShopHero.currentPicked.Unpick();
            InputManager.Instance.ClearStates();
            StartCoroutine(Reselect(rememberData.GetMyState()));
            return true;
        }
        return false;
    }
    /// <summary>
    /// Follows the same unpick, clear and restore pattern for party items.
    /// </summary>
    public bool HasPickedPartyItem() {
        if (PartyItem.currentPicked != null) {

            var rememberData = PartyItem.currentPicked;
            PartyItem.currentPicked.Unpick();
            InputManager.Instance.ClearStates();
            StartCoroutine(Reselect(rememberData.GetMyState()));
            return true;
        }
        return false;
    }
    /// <summary>
    /// Follows the same pattern for shop items, which expose their state through GetMyInputState.
    /// </summary>
    public bool HasPickedShopItem() {
        if (ShopItem.currentPicked != null) {

            var rememberData = ShopItem.currentPicked;
            ShopItem.currentPicked.Unpick();
            InputManager.Instance.ClearStates();
            StartCoroutine(Reselect(rememberData.GetMyInputState()));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Follows the same pattern for tokens, reading the state from the InputState member.
    /// </summary>
    public bool HasPickedTokenItem() {
        if (ShopTokenDisplay.currentPicked != null) {

            var rememberData = ShopTokenDisplay.currentPicked;
            ShopTokenDisplay.currentPicked.Unpick();
            InputManager.Instance.ClearStates();
            StartCoroutine(Reselect(rememberData.InputState));
            return true;
        }
        return false;
    }

    [SerializeField] bool blockESC;


    void OnObjectSelected(GameObject selectedObject) {
        StartCoroutine(SelectRoutine(selectedObject));
    }

    /// <summary>
    /// A null selection exits before any waiting. The bounce effect is looked up in children and
    /// the Navigate_Button on the object itself, with an end-of-frame wait before each is
    /// triggered.
    /// </summary>
    IEnumerator SelectRoutine(GameObject selectedObject) {


        if (selectedObject == null) yield break;
        yield return new WaitForEndOfFrame();

        BounceOnHover selectEffect = selectedObject.GetComponentInChildren<BounceOnHover>();
        yield return new WaitForEndOfFrame();
        if (selectEffect != null)
            selectEffect.ManualActivate();


        Navigate_Button navigateButton = selectedObject.GetComponent<Navigate_Button>();
        yield return new WaitForEndOfFrame();
        if (navigateButton != null)
            navigateButton.Selected();


    }


    public System.Action OnActivateEnable;
    public System.Action OnActivateDisable;

    /// <summary>
    /// Runs immediately rather than deferred, so the old object's effects stop in the same frame
    /// the selection changes.
    /// </summary>
    void DeSelect(GameObject selectedObject) {
        if (selectedObject == null) return;

        BounceOnHover selectEffect = selectedObject.GetComponentInChildren<BounceOnHover>();
        if (selectEffect != null)
            selectEffect.ManualDeactivate();

        Navigate_Button navigateButton = selectedObject.GetComponent<Navigate_Button>();
        if (navigateButton != null)
            navigateButton.NotSelected();
    }


    /// <summary>
    /// Ative quando precisar usar os Nativgation Manager de new pq é case sensitive a porra 
    /// </summary>
    public void ActivateNavigation() {
        foreach (Selectable item in AllSelectableObjects) {
            if (item != null) item.enabled = true;
        }

        IsNavigating = true;

        if (InputManager.PlayerControls != null) {
            InputManager.PlayerControls.UI.Navigate.performed += OnNavigatePerformed;
        }

        if (this != null && gameObject.activeSelf)
            StartCoroutine(SetInitialSelectedButton());

    }

    /// <summary>
    /// Waits to the end of the frame, plus one more for screens that are not the first. The
    /// selection is then cleared and one frame is skipped before the initial button is selected,
    /// because EventSystem ignores a request to select the object that is already selected. The
    /// object is rechecked after every wait.
    /// </summary>
    IEnumerator SetInitialSelectedButton() {
        // Aguarda até o final do frame atual para garantir que todos os componentes foram carregados
        yield return new WaitForEndOfFrame();

        // Verifica se o objeto e o componente existem
        if (this == null || !gameObject) yield break;

        if (!FirstNavegationScreen) {
            yield return new WaitForEndOfFrame();
        }

        if (this == null || !gameObject) yield break;

        // Verifica se há um objeto pré-selecionado
        if (EventSystem.current != null && initialSelectedButton != null) {
            EventSystem.current.SetSelectedGameObject(null);
            yield return null;

            if (this == null || !gameObject) yield break;

            // Define o botão inicial selecionado no EventSystem
            EventSystem.current.SetSelectedGameObject(initialSelectedButton);
        }
    }




    /// <summary>
    /// Nao mexa direto no GameObject.active desse cara por favor
    /// </summary>
    public void DeactivateNaviagation() {

        foreach (Selectable item in AllSelectableObjects) {
            if (item != null) item.enabled = false;
        }

        IsNavigating = false;

        if (InputManager.PlayerControls != null) {
            InputManager.PlayerControls.UI.Navigate.performed -= OnNavigatePerformed;
        }
    }


    public Button CloseBtn;


    /// <summary>
    /// The first screen is simply added and focused. Otherwise every other listed screen loses
    /// focus first, this screen is added and focused, its initial button is selected at once as
    /// well as by the deferred routine, and it is moved to the last sibling so it renders on top.
    /// </summary>
    void AddToNavigationStackOnEnable() {


        // Se a lista estiver vazia, adiciona este objeto e ativa a flag.
        if (OpenedScreens.Count <= 0) {
            OpenedScreens.Add(this);
            ActivateNavigation();
            return;
        }

        // Percorre a lista e desativa as screens que estão abertas no momento.
        for (int i = 0; i < OpenedScreens.Count; i++) {
            if (OpenedScreens[i] != this) {
                OpenedScreens[i].LoseFocus();
            }
        }


        OpenedScreens.Add(this);
        ActivateNavigation();

        if (initialSelectedButton && EventSystem.current.currentSelectedGameObject != initialSelectedButton) {
            EventSystem.current.SetSelectedGameObject(initialSelectedButton);
        }

        //Empurra o objeto para o ultimo
        gameObject.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Remove this screen from the navigation list and resumes the last one
    /// </summary>
    void RemoveNavigationOnDisable() {


        string t = "";
        foreach (NavigationManager item in OpenedScreens) {
            t += item.name + " - ";
        }

        InputManager.PlayerControls.UI.Navigate.performed -= OnNavigatePerformed;
        DeactivateNaviagation();
        OpenedScreens.Remove(this);

        // Apenas pega o ultimo
        if (OpenedScreens.Count > 0) {
            var lastScreen = OpenedScreens[OpenedScreens.Count - 1];
            if (ConfirmScreenManager.instance && lastScreen.gameObject.activeInHierarchy) {
                ConfirmScreenManager.instance.StartCoroutine(ActivateLastScreenNextFrame(lastScreen));
            }
        }
    }

    IEnumerator ActivateLastScreenNextFrame(NavigationManager nav) {
        yield return null; 
        nav.ActivateNavigation();
    }

    /// <summary>
    /// Método para desativar o IsNavigating sem remover da stack
    /// </summary>
    public void LoseFocus() {
        DeactivateNaviagation();
    }

    /// <summary>
    /// The screen is removed before SetActive(false). OnDisable still fires, finds the screen
    /// already gone, and may queue a second ActivateNavigation on the new top screen for the next
    /// frame.
    /// </summary>
    public void CloseScreen() {
        DeactivateNaviagation();
        OpenedScreens.Remove(this);
        gameObject.SetActive(false);

        if (OpenedScreens.Count > 0) {
            OpenedScreens[OpenedScreens.Count - 1].ActivateNavigation();
        }
    }
}
