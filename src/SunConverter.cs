/*
 * Derives sun and moon attributes from an entity's cdr and ap attributes. It computes them once in
 * Start and again whenever ap or cdr changes, writing sunAD from cdr and moonCDR from ap.
 */
using UnityEngine;

public class SunConverter : MonoBehaviour
{
    [SerializeField]
    private float adScale = 100f;
    private AttributeController attributeController;

    private void Awake() => this.attributeController = this.gameObject.GetComponentPlugged<AttributeController>();

    private void Start() => this.UpdateAttributes();

    private void OnEnable() => this.attributeController.OnAttributeChange += new System.Action<string>(this.UpdateAttributes);

    private void OnDisable() => this.attributeController.OnAttributeChange -= new System.Action<string>(this.UpdateAttributes);

    private void UpdateAttributes(string attKey)
    {
        // Ignoring other keys means the writes to sunAD and moonCDR below do not trigger another
        // recompute.
        if (!(attKey == "ap") && !(attKey == "cdr"))
            return;
        this.UpdateAttributes();
    }

    private void UpdateAttributes()
    {
        AttributeValue sunAdFromCdr = new AttributeValue(this.attributeController.GetAttribute("cdr"));
        AttributeValue ap = new AttributeValue(this.attributeController.GetAttribute("ap"));
        // A tenth of cdr's Mult becomes Flat and Mult is cleared; e.g. Mult 0.2 gives Flat 0.02
        // before the adScale factor.
        sunAdFromCdr.Flat = sunAdFromCdr.Mult / 10f;
        sunAdFromCdr.Mult = 0.0f;
        // moonCDR is built from zero and ten times ap's Value.
        AttributeValue moonCdr = new AttributeValue(0.0f, ap.Value * 10f);
        // adScale acts as a percentage: the value is multiplied by it and divided by 100.
        this.attributeController.SetAttribute("sunAD", sunAdFromCdr * this.adScale / 100f);
        this.attributeController.SetAttribute("moonCDR", moonCdr);
    }
}
