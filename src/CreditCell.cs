using UnityEngine;

public class CreditCell : MonoBehaviour
{
    public TranslatedTooltip tooltip;
    // Start is called before the first frame update
    void Start()
    {
        
    }


    public void UpdateCell(string name)
    {
        // Ignores its argument; the cell's tooltip key is always used.
        CreditsScreen.instance.UpdateTooltipText(tooltip.textKey);
    }
}
