/*
 * Shows a lock over a shop cell while the shop is locked and the cell holds something. It follows
 * ShopData's lock changes and its cell's data changes while enabled; IgnoreFlag, set when sold and
 * cleared by SetUp, keeps the lock hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopLockedIcon : MonoBehaviour {
    #region Private Vars
    [SerializeField] private ShopBaseCell cell;
    [SerializeField] private Image lockImage;
    #endregion

    public bool IgnoreFlag;

    #region MonoBehaviour
    private void OnEnable() {
        lockImage.enabled = !IgnoreFlag && ShopData.Instance.ShopSave && ShopData.Instance.Locked;
        ShopData.Instance.OnLockChange += LockUpdate;

        if (!cell) return;
        // When a cell is assigned, this value is replaced right away by CellUpdate, which also
        // hides the lock on an empty cell.
        lockImage.enabled = ShopData.Instance.Locked;
        cell.OnCellChanged += CellUpdate;
        CellUpdate(null);
    }

    private void OnDisable() {
        ShopData.Instance.OnLockChange -= LockUpdate;

        if (!cell) return;
        cell.OnCellChanged -= CellUpdate;
    }
    #endregion

    #region EventsTrigger
    void LockUpdate(bool value) {
        if (IgnoreFlag) return;
        // Without a cell the lock follows the value alone.
        lockImage.enabled = value && (!cell || cell.ShopData != null);
    }

    void CellUpdate(ShopBaseCell a) {
        if (cell.ShopData == null) {
            lockImage.enabled = false;
            return;
        }

        lockImage.enabled = !IgnoreFlag && ShopData.Instance.Locked;
    }
    #endregion

    #region Public Methods
    public void SetUp() {
        IgnoreFlag = false;
    }

    public void SetSold() {
        if (lockImage != null)
            lockImage.enabled = false;
        else
            Debug.LogError("lockImage Missing");

        IgnoreFlag = true;
    }
    #endregion
}
