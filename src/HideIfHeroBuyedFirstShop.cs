/*
 * Hides the object on enable once the linked enabler reports a hero bought; with no enabler it
 * stays shown.
 */
using UnityEngine;

public class HideIfHeroBuyedFirstShop : MonoBehaviour
{
    [SerializeField] ShopPlayButtonEnabler enabler;
    public void OnEnable()
    {
        if (enabler && enabler.heroBuyed)
        {
            gameObject.SetActive(false);
        }
    }
}
