/*
 * Fills the shop with three random items on Start. Any earlier item objects are destroyed first.
 * Then three prefabs are spawned under this transform, initialised with the item and the shop
 * window, and tracked for the next refresh.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemShopContainer : MonoBehaviour
{
    [SerializeField] ItemShopPrefab itemPrefab;
    [SerializeField] UI.ShopWindow shop;
    List<ItemShopPrefab> itemsInShop = new List<ItemShopPrefab>();

    private void Start() {
        Refresh();
    }

    void Refresh() {
        foreach(var it in itemsInShop) {
            Destroy(it.gameObject);
        }
        itemsInShop.Clear();

        for(int i = 0; i < 3; i++) {
            var itemData = ItemManager.Instance.GetRandomItem();
            var itemObject = Instantiate(itemPrefab, transform);
            itemObject.Initialize(itemData, shop);
            itemObject.GetComponent<SpriteRenderer>().sprite = itemData.Sprite;
            itemsInShop.Add(itemObject);
        }
    }
}
