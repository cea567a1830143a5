/*
 * Shows the match history in pages of itemsPerPage slots and rebuilds the slot list from the full
 * history on every refresh. NextPage and PreviousPage clamp page and then refresh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DuelHistoryOverlayController : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private MatchSlotController matchSlot;
    [SerializeField]
    private Transform slotList;
    [SerializeField]
    private int page;
    [SerializeField]
    private int itemsPerPage = 10;
    [SerializeField]
    private TMP_Text pageText;
    private int totalItems;
    private int maxPage;
    private int diffItems;
    [SerializeField]
    private Button btnNext;
    [SerializeField]
    private Button btnPrev;

    void Start() 
    {
        RefreshDisplay();
    }

    public void RefreshDisplay()
    {
        if (pageText != null)
			pageText.text = "Page " + (page + 1);

        // Old slots are destroyed first so each refresh shows only the current page.
        foreach (Transform tr in slotList) 
        {
            Destroy(tr.gameObject);
        }

        List<DuelMatchCard> list = DuelHistoryManager.GetFullRunHistory();

        totalItems = list.Count;
        // Example with 25 matches and 10 per page: maxPage is 2 and diffItems is 5, so page 2
        // shows indexes 20 to 24.
        maxPage = (int) Mathf.Ceil(totalItems / itemsPerPage);
        diffItems = totalItems - (maxPage * itemsPerPage);

        int from = page * itemsPerPage;
        int to = (page + 1) * itemsPerPage;

        // On the last page only the leftover items are shown; every other page shows a full page
        // starting at page * itemsPerPage.
        if (page == maxPage)  
        {
            to = (page * itemsPerPage) + diffItems;
        }

        for (int i = from; i < to; i++) 
        {
            MatchSlotController instance = GameObject.Instantiate(matchSlot, slotList);
            DuelMatchCard match  = list[i];
            instance.LoadData(match);
        }
    }

    public void NextPage()
    {
        page = Mathf.Min(maxPage, page + 1);
        // When the count divides evenly, maxPage points past the data (20 items give maxPage 2
        // with 0 left over), so stepping back keeps the view on the last full page.
        if (page == maxPage && diffItems == 0) 
        {
            page--;
        }
        RefreshDisplay();
    }

    public void PreviousPage()
    {
        page = Mathf.Max(0, page - 1);
        RefreshDisplay();
    }

    public void Activate()
    {
        panel.SetActive(true);
        RefreshDisplay();
    }
}
