/*
 * Clicks this page button when something is dragged onto it and held there for 0.6 seconds, but
 * only if the dragged object is a party or shop item. Leaving the button, or entering it again,
 * cancels the pending wait.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BagPageBtn : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private Button btn;
    private Coroutine delayCoroutine;

    void Awake()
    {
        btn = GetComponent<Button>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!eventData.pointerDrag) return;

        if (delayCoroutine != null) StopCoroutine(delayCoroutine);

        delayCoroutine = StartCoroutine(DelayedInteraction(eventData.pointerDrag));
    }

    IEnumerator DelayedInteraction(GameObject pointerDrag)
    {
        yield return new WaitForSeconds(0.6f);

        // The dragged object may be destroyed during the wait, and then nothing is clicked.
        if (!pointerDrag) yield break;

        var partyItem = pointerDrag.GetComponent<PartyItem>();
        var shopItem = pointerDrag.GetComponent<ShopItem>();

        if (partyItem || shopItem)
        {
            btn.onClick?.Invoke();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (delayCoroutine != null) StopCoroutine(delayCoroutine);
    }
}
