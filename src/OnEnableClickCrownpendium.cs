/*
 * Awake fills any unset references from this object. When the object is enabled, it waits until
 * the end of the frame and then, unless classic tooltips are enabled, shows the hero or item cell
 * info and invokes the button's click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
 
public class OnEnableClickCrownpendium : MonoBehaviour
{
	[SerializeField] HeroCellPool targetHero;
	[SerializeField] ItemCellPool targetItem;
	[SerializeField] Button targetButton;
	
	void Awake()
	{
		if (targetHero is null)
			targetHero = GetComponent<HeroCellPool>();
		
		if (targetItem is null)
			targetItem = GetComponent<ItemCellPool>();

		if (targetButton is null)
			targetButton = GetComponent<Button>();
	}

    void OnEnable()
    {
        StartCoroutine(WickedExtensions.WaitEndFrame(() => {
            CallSideTooltip();
        }));
    }

	void CallSideTooltip() {
		if (ClassicTooltips.Enabled) return;
		targetHero?.ExecuteShowInfo();		
		targetItem?.ExecuteShowInfo();
		targetButton?.onClick?.Invoke();
	}
}
