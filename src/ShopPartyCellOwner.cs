/*
 * Owner of the party's hero cells: trades between them, and sells a hero dropped on the seller
 * cell by taking it out of PartyData. It also turns the hero slots on one per frame after startup
 * and clears a gamepad pick when the player goes back to the mouse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class ShopPartyCellOwner : ShopBaseCellOwner {

    #region Private Vars
    [SerializeField] private ShopBaseCell seller;
    #endregion

    #region Public Vars
    [SerializeField] public List<ShopHeroContainer> heroContainers = new List<ShopHeroContainer>();
    public List<PartyHero> HeroSlots = new List<PartyHero>();
    public static ShopPartyCellOwner Instance;
    #endregion

    #region MonoBehaviour
    private void Awake() {
        // Set in Awake, so the last instance to wake is the one reached through Instance.
        Instance = this;
    }

    /// <summary>
    /// Waits for the end of the first frame, then activates one slot per frame.
    /// </summary>
    IEnumerator Start() {
        yield return new WaitForEndOfFrame();
        foreach (var heroSlot in HeroSlots) {
            heroSlot.gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }
    }

    private void OnEnable() {
        InputManager.OnMouseModeChange += OnMouseModeChange;
    }

    private void OnDisable() {
        InputManager.OnMouseModeChange -= OnMouseModeChange;
    }

    public GameObject ObjectToTrigger;
    public static bool UsedJoystickOrGamepad;

    private void OnMouseModeChange(bool isMouse) {
        // Runs only when switching to mouse after a gamepad pick; it unpicks the chosen object as
        // whichever of the three pickable types it carries, ends the drag container and clears the
        // flag.
        if (!isMouse || !UsedJoystickOrGamepad) return;

        if (ObjectToTrigger && ObjectToTrigger.TryGetComponent(out PartyItem pItem)) pItem.Unpick();
        else if (ObjectToTrigger && ObjectToTrigger.TryGetComponent(out ShopItem sItem)) sItem.Unpick();
        else if (ObjectToTrigger && ObjectToTrigger.TryGetComponent(out ShopHero sHero)) sHero.Unpick();

        DraggerContainer.Instance.End();
        UsedJoystickOrGamepad = false;
    }
    #endregion

    #region Public Methods
    public List<PartyHero> GetPartyHeroes() {
        return HeroSlots;
    }

    public override void MakeTrade(ShopBaseCell myCell, ShopBaseCell targetCell) {

        // Selling sets the hero's PartyData entry to null rather than removing it, so other
        // indices stay put, refreshes synergies, then moves the hero into the seller cell and
        // empties the source cell.
        if (targetCell == seller && myCell.ShopData != null) {
            int index = PartyData.Instance.HeroesRework.FindIndex(a => a == (HeroDataRework)myCell.ShopData);
            if (index != -1)
                PartyData.Instance.HeroesRework[index] = null;

            Synergies.SynergyManager.Instance.RefreshSynergies();

            targetCell.SetData((HeroDataRework)myCell.ShopData);
            myCell.SetData(null);
            return;
        }

        base.MakeTrade(myCell, targetCell);
    }
    #endregion

    public void SetObjectToWASDTrigger(GameObject _target) {
        ObjectToTrigger = _target;
    }
}
