using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;

public class MagneticScroll : MonoBehaviour
{
    public ScrollRect scrollRect; // O ScrollRect que contém os itens
    public RectTransform content; // O objeto Content dentro do ScrollRect
    public float snapSpeed = 10f; // Velocidade do snapping
    /// <summary>
    /// Fixed step between snap points, so item i snaps to content x = i * -234 (item 2 is at -468);
    /// the content moves left as the index grows.
    /// </summary>
    private float itemSpacing = -234f; // Espaçamento entre itens
    private bool isDragging = false; // Se o item está sendo deslocado
    private float[] snapPositions; // Posições onde o slide vai se Anchorar
    private Coroutine snapCoroutine; // Coroutine que Snapa os itens
    public static RectTransform currentSnappedItem { get; private set; }
    private int currentIndex = 0;
    private List<RectTransform> activeItems = new List<RectTransform>();
    public GameObject Screen;

    [SerializeField] private Button backButton;
    public static MagneticScroll Instance;

    void Awake()
    {
        Instance = this;
    }
    void OnEnable()
    {
        StartCoroutine(ConfigRoutine());
    }
    private System.Collections.IEnumerator ConfigRoutine()
    {
        // Waiting for end of frame lets the layout settle before children are read and positions
        // computed.
        yield return new WaitForEndOfFrame();
        CalculateSnaps();
        UpdateSnapPositions();
        SnapToIndex(0);
        // Adiciona o evento de arrasto no ScrollRect
        scrollRect.onValueChanged.AddListener(delegate { CheckDragStatus(); });
        // Inicializar atalhos
        InputManager.PlayerControls.UI.Enable();
        // Removing before adding keeps one subscription per action even when the object is enabled
        // many times.
        InputManager.PlayerControls.UI.NavigateZoneRight.performed -= SnapToNextItem;
        InputManager.PlayerControls.UI.NavigateZoneLeft.performed -= SnapToPreviousItem;
        InputManager.PlayerControls.UI.Submit.performed -= SelectWithJoystick;
        InputManager.PlayerControls.UI.Cancel.performed -= CloseScreen;
        InputManager.PlayerControls.UI.NavigateZoneRight.performed += SnapToNextItem;
        InputManager.PlayerControls.UI.NavigateZoneLeft.performed += SnapToPreviousItem;
        InputManager.PlayerControls.UI.Submit.performed += SelectWithJoystick;
        InputManager.PlayerControls.UI.Cancel.performed += CloseScreen;
        // This assumes content has at least one child, whether or not it is active; with none,
        // GetChild throws.
        currentSnappedItem = content.GetChild(0) as RectTransform;

        // A second pass a moment later recomputes snaps after items that other scripts switch off
        // during enable.
        StartCoroutine(WaitDisableToUpdate());
    }

    IEnumerator WaitDisableToUpdate()
	{
        // This uses scaled time, so with Time.timeScale at 0 the delay never ends.
        yield return new WaitForSeconds(0.1f);
        UpdateSnapPositions();
        SnapToIndex(0);

    }

    public static GameObject GetCurrentSelectedObject()
    {
        return GetSelected();
    }

    public static GameObject GetSelected()
    {
        if (currentSnappedItem == null)
            return null;
        
        return currentSnappedItem.gameObject;
    }

    public void UpdateSnapPositions()
    {
        // Recalcula as posições dos snaps
        CalculateSnaps();

        // Certifique-se de que o índice atual é válido
        if (currentIndex >= activeItems.Count)
        {
            currentIndex = activeItems.Count - 1; // Ajusta para o último item ativo
        }

        // Garante o SnapToIndex após recalcular
        SnapToIndex(currentIndex);
    }

    public void CalculateSnaps()
    {
        // Only items active at the time of the call get snap points; call UpdateSnapPositions
        // after toggling items.
        activeItems.Clear();

        // Filtra apenas os itens ativos
        foreach (Transform child in content)
        {
            if (child.gameObject.activeSelf)
            {
                activeItems.Add(child as RectTransform);
            }
        }

        // Recalcula snapPositions
        snapPositions = new float[activeItems.Count];
        for (int i = 0; i < activeItems.Count; i++)
        {
            // Item i sits i steps from the start, so item 3 lands at -702.
            snapPositions[i] = i * itemSpacing; // Ajuste para seus itens
        }
    }
    private void OnDestroy()
    {
        // Remove os atalhos para evitar vazamento de memória
        InputManager.PlayerControls.UI.NavigateZoneRight.performed -= SnapToNextItem;
        InputManager.PlayerControls.UI.NavigateZoneLeft.performed -= SnapToPreviousItem;
        InputManager.PlayerControls.UI.Submit.performed -= SelectWithJoystick;
        InputManager.PlayerControls.UI.Cancel.performed -= CloseScreen;
    }
    // Verifica se o usuário está arrastando ou não
    void CheckDragStatus()
    {
        // Any movement, by drag or by inertia, cancels a running snap so the two do not fight.
        if (scrollRect.velocity.magnitude > 0.01f)
        {
            if (snapCoroutine != null) StopCoroutine(snapCoroutine);
        }
    }

    // Se o usuário pressiona , cancela a coroutine de Snapping
    public void OnBeginDrag()
    {
        if (snapCoroutine != null) StopCoroutine(snapCoroutine);
    }

    // Quando o usuário solta o dedo, calcula a posição mais próxima
    public void OnEndDrag()
    {
        // Velocity is read before zeroing; a positive x means a swipe toward earlier items.
        float velocityX = scrollRect.velocity.x;
        scrollRect.velocity = Vector2.zero;

        Debug.Log($"Velocity X: {velocityX}");

        // The swipe moves one item at most, whatever its length; zero velocity counts as a move
        // forward.
        if (velocityX > 0f)
        {
            if (currentIndex > 0)
                SnapToPreviousItem();
            else
                SnapToIndex(0);
        }
        else
        {
            if (currentIndex < snapPositions.Length - 1)
                SnapToNextItem();
            else
                SnapToIndex(snapPositions.Length - 1);
        }
    }

    void SelectBackButton(InputAction.CallbackContext context)
	{
        if (gameObject.activeInHierarchy)
        {
            EventSystem.current.SetSelectedGameObject(backButton.gameObject);
        }

    }

    // Encaixa suavemente em um item específico pelo RectTransform
    public void SnapToItem(RectTransform targetItem)
    {
        int index = activeItems.IndexOf(targetItem);
        if (index >= 0)
        {
            SnapToIndex(index);
        }
    }

    // Move para o próximo item no índice disponível
    public void SnapToNextItem(InputAction.CallbackContext context)
    {
        // Gamepad input is ignored while the difficulty panel is open.
        if (DifficultyPanel.instance.IsScreenOpened()) return;
        SnapToNextItem();
    }

    // Move para o próximo item no índice disponível
    public void SnapToNextItem()
    {
        if (currentIndex < snapPositions.Length - 1)
        {
            SnapToIndex(currentIndex + 1);
        }
    }

    // Move para o item anterior no índice disponível
    public void SnapToPreviousItem(InputAction.CallbackContext context)
    {
        if (DifficultyPanel.instance.IsScreenOpened()) return;

        SnapToPreviousItem();
    }

    // Move para o item anterior no índice disponível
    public void SnapToPreviousItem()
    {
        if (currentIndex > 0)
        {
            SnapToIndex(currentIndex - 1);
        }
    }

    public void CloseScreen(InputAction.CallbackContext context)
	{
        if (DifficultyPanel.instance.IsScreenOpened()) return;
        Screen.SetActive(false);
	}

    public void SelectWithJoystick(InputAction.CallbackContext context)
	{
        // Submit on the back button is left to the button itself and does not pick a mode.
        if (EventSystem.current.currentSelectedGameObject == backButton.gameObject) return;


        if (DifficultyPanel.instance.IsScreenOpened()) return;
        // The pick is blocked only when a snapped item exists but is inactive in the hierarchy.
        if (GetCurrentSelectedObject() && !GetCurrentSelectedObject().activeInHierarchy) return;
        ChangeGameMode.instance.SelectGameMode();
	}


    // Snapa para um índice específico
    void SnapToIndex(int index)
    {
        // An out-of-range index leaves the state unchanged but still refreshes the mode info
        // below.
        if (index >= 0 && index < snapPositions.Length)
        {
            currentIndex = index;
            currentSnappedItem = activeItems[currentIndex];


            if (snapCoroutine != null) StopCoroutine(snapCoroutine);
            
            // A coroutine can only start on an active object, so a snap made while hidden just
            // updates the index.
            if (gameObject.activeInHierarchy)
            {
                snapCoroutine = StartCoroutine(SmoothSnapToPosition(snapPositions[currentIndex]));
            }
        }
        if (ChangeGameMode.instance)
        {
            ChangeGameMode.instance.UpdateGameModeInfo();
        }

    }

    
    // Coroutine para fazer o Lerp até a posição de Snap
    IEnumerator SmoothSnapToPosition(float targetPos)
    {
        // The lerp slows near the target, so it stops within 0.1 units and then sets the exact
        // value.
        while (Mathf.Abs(content.anchoredPosition.x - targetPos) > 0.1f)
        {
            content.anchoredPosition = Vector2.Lerp(content.anchoredPosition, new Vector2(targetPos, content.anchoredPosition.y), snapSpeed * Time.deltaTime);
            yield return null;
        }
        content.anchoredPosition = new Vector2(targetPos, content.anchoredPosition.y);
    }
}
