/*
 * Keeps this Image and its CustomTooltipRework matched to the current duel variant. It refreshes
 * in Awake and on every DuelServerComs state change. A VariantIndex of -1 shows the loading sprite
 * and loading text key. Any other value shows the current variant card's icon, color and text key.
 */
using UnityEngine;
using UnityEngine.UI;

public class DuelVariantIcon : MonoBehaviour
{
    [SerializeField]
    private Sprite loadingSprite;

    private Image image;
    private CustomTooltipRework tooltipController;

    private readonly string loadingText = "duelVariantLoading";

    private void Awake()
    {
        tooltipController = GetComponent<CustomTooltipRework>();
        image = GetComponent<Image>();
        UpdateVariant();
    }

    private void OnEnable()
    {
        // The state value is ignored; any connection change leads to a full refresh.
        DuelServerComs.OnComsStateChange += UpdateVariant;
    }

    private void OnDisable()
    {
        DuelServerComs.OnComsStateChange -= UpdateVariant;
    }

    private void Reset()
    {
        tooltipController.ChangeTooltip(loadingText);
        image.sprite = loadingSprite;
        // White clears the tint left by the previous variant's color.
        image.color = Color.white;
    }

    private void UpdateVariant(DuelServerComs.ConnectionState a)
    {
        UpdateVariant();
    }

    private void UpdateVariant()
    {
        // -1 means no variant is known yet.
        if (DuelServerComs.VariantIndex == -1)
        {
            Reset();
            return;
        }

        DuelVariantCard currentVariant = DuelProgressManager.GetCurrentDuelVariant();

        tooltipController.ChangeTooltip(currentVariant.TextId);
        image.sprite = currentVariant.Icon;
        image.color = ColorManager.Instance.GetKeyColor(currentVariant.ColorID);

    }
}
