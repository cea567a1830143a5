/*
 * Fills the name, icon and border for either the local player or the current duel opponent,
 * depending on isOpponent. It runs once at Start and again each time DuelPartyData raises
 * OnEnemyLoad. The player side uses the equipped skin icon and border. The opponent side uses the
 * indices on its PlayerCard, or a fixed king face in the RawImage and the king's name when there
 * is no card. The opponent's name becomes a localized placeholder when nicknames are hidden or the
 * player's ID is blocked.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DuelPlayerDisplay : MonoBehaviour
{
    [SerializeField] private bool isOpponent;
    [SerializeField] private Image playerIcon;
    [SerializeField] private RawImage playerIconRaw;
    [SerializeField] private Image playerBorder;
    [SerializeField] private TMP_Text playerName;

    [SerializeField] private Texture kingFace;
    [SerializeField] private string kingName;

    private void OnEnable()
    {
        DuelPartyData.Instance.OnEnemyLoad += OnLoad;
    }

    private void OnDisable()
    {
        DuelPartyData.Instance.OnEnemyLoad -= OnLoad;
    }

    private void Start()
    {
        OnLoad();
    }

    private void OnLoad()
    {
        if (isOpponent)
            PrepareOpponent();
        else
            PreparePlayer();

        // Runs after either branch, so the hide-nickname option switches the name text on or off
        // for both sides.
        playerName.GetComponent<TextMeshProUGUI>().enabled = !PauseGenericToogleOption.GetOption("HidePlayerNickOnDuel");
    }

    private void PreparePlayer()
    {
        playerName.text = AccountManager.PlayerName;
        playerIcon.sprite = SkinManager.GetEquippedIcon().Image;
        playerBorder.sprite = SkinManager.GetEquippedBorder().Image;
        playerIcon.gameObject.SetActive(true);
        playerIconRaw.gameObject.SetActive(false);
    }

    private void PrepareOpponent()
    {
        // Switches back to the sprite image first, because an earlier load may have left the
        // king's RawImage showing.
        playerIcon.gameObject.SetActive(true);
        playerIconRaw.gameObject.SetActive(false);

        PlayerCard card = DuelPartyData.Instance.EnemyCard;


        // With no card the king's face and name are shown; the border keeps whatever sprite it
        // already had.
        if (card == null)
        {
            playerName.text = kingName;
            playerIconRaw.texture = kingFace;
            playerIconRaw.gameObject.SetActive(true);
            playerIcon.gameObject.SetActive(false);
            return;
        }

        var data = SkinManager.GetIcon(card.PlayerIcon);
        playerIcon.sprite = data.Image;
        playerIcon.gameObject.SetActive(true);

        data = SkinManager.GetBorder(card.PlayerBorder);
        playerBorder.sprite = data.Image;

        // Reads the same option name straight from PlayerPrefs, where OnLoad goes through
        // PauseGenericToogleOption; a blocked player ID also hides the name.
        if (PlayerPrefs.GetInt("HidePlayerNickOnDuel", 0) == 1 || DuelServerComs.BlockedPlayers.Contains(card.PlayerID))
        {
            playerName.text = LeanLocalization.GetTranslationText("DuelBannedName");
            return;
        }
        playerName.text = card.PlayerName;
    }
}
