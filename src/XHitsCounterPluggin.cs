/*
 * Shows a buff icon that counts hits toward an XHitsDoStuffEffect trigger. Awake subscribes to the
 * effect's hit changes and Start adds the counter buff. Each change then shows the next hit's
 * number, or switches to the ready icon when the trigger is one hit away.
 */
using FM.FloatingText;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class XHitsCounterPluggin : MonoBehaviour
{
    [SerializeField] private BuffId buffId = BuffId.HeroSpecific1;
    [SerializeField] private string buffIdNew = "";
    [SerializeField] private XHitsDoStuffEffect xHitsDoStuff;

    [SerializeField] Sprite buffCountIcon;
    [SerializeField] Sprite buffReadyIcon;

    private GenericCounterBuff genericCounterRef;

    private BuffController buffController;
    private EntityController entity;

    private int xHitReady;

    private void Awake()
    {
        buffController = gameObject.GetComponentPlugged<BuffController>();
        entity = gameObject.GetComponentPlugged<EntityController>();
        xHitsDoStuff.OnHitsChanged += HitsChanged;
        // With HitsToTrigger 3 this is 2: after two hits the icon turns ready, because the third
        // hit triggers.
        xHitReady = xHitsDoStuff.HitsToTrigger - 1;

        // An empty id falls back to the enum name.
        if (buffIdNew == "") buffIdNew = buffId.ToString();
    }



    private void Start()
    {
        CreateIcon();
    }


    /// <summary>
    /// Relies on the buff created in Start. The counter shows hits + 1, so after a trigger (hits 0)
    /// it reads 1, and after one hit it reads 2.
    /// </summary>
    void HitsChanged(int hits)
    {
        if (hits == xHitReady)
        {
            genericCounterRef.ChangeSprite(buffReadyIcon);
            genericCounterRef.ClearCounter();
        }
        else
        {
            genericCounterRef.ChangeSprite(buffCountIcon);
            genericCounterRef.SetValue(hits + 1, true);
        }
    }

    private void CreateIcon()
    {
        // Guard so the buff is only added once.
        if (genericCounterRef != null) return;
        genericCounterRef = new GenericCounterBuff(1, buffIdNew, buffCountIcon);
        buffController.ReceiveBuff(genericCounterRef, entity);
    }

    private void ClearIcon()
    {
        if (genericCounterRef == null) return;
        buffController.RemoveBuff(buffIdNew);
    }
}
