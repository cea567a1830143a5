/*
 * Holds inspector references to a list of objects and a tip object for the first shop, next to a
 * campaign save data field.
 */
using System.Collections.Generic;
using UnityEngine;

public class SaveShopManager : MonoBehaviour
{
    [SerializeField] private List<GameObject> firstShopOff = new List<GameObject>();
    [SerializeField] private GameObject firstShopTip;
    
    private CampaignSaveData data;

    private void Start()
    {
    }

    private void FirstShop()
    {
    }
}
