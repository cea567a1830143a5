/*
 * Each time it is enabled, copies the equipped icon and border sprites and the account's player
 * name into the UI.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpdatePlayerIconUI : MonoBehaviour
{
    [SerializeField] Image Icon;
    [SerializeField] Image Frame;
    [SerializeField] TMP_Text playerName;
    void OnEnable()
    {
        Icon.sprite = SkinManager.GetEquippedIcon().Image;
        Frame.sprite = SkinManager.GetEquippedBorder().Image;
        playerName.text = AccountManager.PlayerName;
    }
}
