/*
 * Drives the zone selection screen. Picking a zone makes it the selection, updates the title,
 * tooltip and proceed button, and tells ZonesManager the current zone. Picking the same zone again
 * presses the button. Start sets the default title and, after two frames, gives initial focus to a
 * zone.
 */
using System.Collections;
using System.Collections.Generic;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WorldManager : MonoBehaviour
{
    [SerializeField] private List<ZoneBehaviour> zones = new List<ZoneBehaviour>();
    [SerializeField] private Button button;
    [SerializeField] private TMP_Text buttonText;
    [SerializeField] private Color colorOff;
    [SerializeField] private Color colorOn;
    [SerializeField] private TMP_Text title;
    [SerializeField] private ZoneTooltip tooltip;

    private CampaignSaveData data;
    private ZoneBehaviour selectedZone;

    private IEnumerator Start()
    {
        title.text = LeanLocalization.GetTranslationText("selectazone");
        yield return null;
        yield return null;

        // Walks from the last zone backwards and gives initial focus to the first zone that is not
        // Locked. If every zone is Locked, none gets focus.
        for (var n = 1; n <= zones.Count; n++)
        {
            if (zones[^n].ZoneState == ZoneStates.Locked) continue;
            zones[^n].gameObject.AddComponent<FirstSelect>();
            yield break;
        }
    }

    public void SetActiveZone(ZoneBehaviour zone)
    {
        // A second pick of the already selected zone acts as a confirm by invoking the button's
        // click handlers.
        if (selectedZone == zone)
        {
            button.onClick.Invoke();
            return;
        }

        if (selectedZone) selectedZone.DeselectZone();
        Activation(zone);
    }

    public void AdvanceToShop()
    {
        LevelLoader.Instance.GoToScene("Shop Rework First");
    }

    private void Activation(ZoneBehaviour zone)
    {
        // The localization key is the zone name lower-cased with spaces removed, so "Frozen Lake"
        // becomes "frozenlake".
        title.text = LeanLocalization.GetTranslationText(zone.Data.Name.ToLower().Replace(" ", ""));
        selectedZone = zone;
        button.interactable = true;
        button.GetComponent<BounceOnHover>().enabled = true;

        tooltip.SetUp(zone.Data, zone.ZoneIsRight);
        buttonText.color = colorOn;
        ZonesManager.Instance.SetCurrentZone(zone.Data);
    }

    /// <summary>
    /// Expects a zone to be selected, since it calls DeselectZone on selectedZone without a null
    /// check.
    /// </summary>
    private void Deactivation()
    {
        button.interactable = false;
        title.text = LeanLocalization.GetTranslationText("selectazone");
        button.GetComponent<BounceOnHover>().enabled = false;

        tooltip.gameObject.SetActive(false);
        selectedZone.DeselectZone();
        selectedZone = null;
        buttonText.color = colorOff;
    }
}
