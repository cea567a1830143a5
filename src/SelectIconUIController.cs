/*
 * Builds a picker for player icons and frames. On open it clears old buttons, creates one button
 * per icon and border, wires gamepad navigation between both grids and the outer tags, and
 * previews the equipped pair. Clicking an unlocked entry equips and previews it, while clicking a
 * locked one only previews it and shows how to unlock it. iconData and borderData hold the pair in
 * the preview, which can differ from what is equipped. The screen is populated only through
 * OpenUI, which calls LoadEquipped.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectIconUIController : MonoBehaviour
{
    [SerializeField] private Button baseButton;
    [SerializeField] private Transform iconsParent;
    [SerializeField] private Transform bordersParent;
    [SerializeField] private Image previewIcon;
    [SerializeField] private Image previewFrame;
    [SerializeField] private TMP_Text playerName;
    [SerializeField] private TMP_Text info;
    [SerializeField] private List<string> navigationTagsOut = new List<string>();
    [SerializeField] private TagButtonDynamicNavigation frameTag;
    [SerializeField] private TagButtonDynamicNavigation iconTag;

    private IconData iconData;
    private IconData borderData;
    /// <summary>
    /// Set in Awake, so the last instance to awaken is the one reached by static callers such as
    /// OpenIconScreen.
    /// </summary>
    public static SelectIconUIController Instance;
    public GameObject Parent;

    void Awake()
    {
        Instance = this;
    }
    void LoadEquipped()
    {
        playerName.text = AccountManager.PlayerName;
        info.text = "";

        // Destroy is deferred to the end of the frame, so the children can be walked while being
        // destroyed, and the old buttons are gone by the next frame.
        foreach (Transform item in iconsParent)
        {
            Destroy(item.gameObject);
        }
        foreach (Transform item in bordersParent)
        {
            Destroy(item.gameObject);
        }

        string tag = "";
        List<Selectable> buttons = new List<Selectable>();
        TagButtonDynamicNavigationManager.Instance.CreateNewTag(frameTag.ButtonKey, frameTag.gameObject);
        TagButtonDynamicNavigationManager.Instance.CreateNewTag(iconTag.ButtonKey, iconTag.gameObject);

        foreach (IconData icnData in SkinManager.GetAllIcons())
        {
            buttons.Add(CreateButton(icnData));
        }

        // Only the first four buttons, the top row of the four-column grid, get tags whose Up
        // navigation leads to the outer tags; this expects at least four icons, since buttons[i]
        // is read directly.
        for (int i = 0; i < 4; i++)
        {
            tag = $"IconSelect{i}";
            TagButtonDynamicNavigationManager.Instance.CreateNewTag(tag, buttons[i].gameObject);
            TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(
                        new TagButtonEntry(tag)
                        {
                            UpNavigation = new List<string>(navigationTagsOut)
                        });
        }

        // The list is cleared after linking so it can be reused for the borders.
        NavigationHelper.ConnectGrid(buttons, 4);
        buttons.Clear();

        foreach (IconData bordData in SkinManager.GetAllBorders())
        {
            buttons.Add(CreateButton(bordData));
        }

        // Borders get the same four-column grid and top-row tags as icons, under FrameSelect
        // names.
        NavigationHelper.ConnectGrid(buttons, 4);

        for (int i = 0; i < 4; i++)
        {
            tag = $"FrameSelect{i}";
            TagButtonDynamicNavigationManager.Instance.CreateNewTag(tag, buttons[i].gameObject);
            TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(
                        new TagButtonEntry(tag)
                        {
                            UpNavigation = new List<string>(navigationTagsOut)
                        });
        }

        // Each outer tag gets Down navigation to the first icon and the first frame, closing the
        // loop with the Up links made above.
        foreach (var item in navigationTagsOut)
        {
            TagButtonDynamicNavigationManager.Instance.RegisterNewTagConnection(
              new TagButtonEntry(item)
              {
                  DownNavigation = new List<string>() { "IconSelect0", "FrameSelect0" }
              });
        }



        // The preview starts from the equipped pair once the buttons exist.
        iconData = SkinManager.GetEquippedIcon();
        borderData = SkinManager.GetEquippedBorder();
        UpdateLocalData();
    }

    public void OpenUI()
    {
        Parent.gameObject.SetActive(true);
        LoadEquipped();
    }

    void Select(IconData data)
    {
        SkinManager.EquipIconBorder(data);
        LoadIconBorder(data);
    }

    void LoadIconBorder(IconData data)
    {
        // IsBorder alone decides which preview slot is replaced; the other slot keeps its previous
        // item.
        if (data.IsBorder)
            borderData = data;
        else
            iconData = data;
        UpdateLocalData();
    }

    void UpdateLocalData()
    {
        previewIcon.sprite = iconData.Image;
        previewFrame.sprite = borderData.Image;
        UpdateTextInfo();
    }

    void UpdateTextInfo()
    {
        info.text = "";

        // Each locked item adds a yellow localized label, its unlock info and a sprite tag; the
        // icon part ends with a blank line so the frame part sits below it. When both are unlocked
        // the text stays empty.
        if (!iconData.Unlocked)
        {
            info.text += $"{new ColoredText(Lean.Localization.LeanLocalization.GetTranslationText("iconSelect_icon"), Color.yellow)} {iconData.GetUnlockInfo()}<sprite=10>\n\n";
        }

        if (!borderData.Unlocked)
        {
            info.text += $"{new ColoredText(Lean.Localization.LeanLocalization.GetTranslationText("iconSelect_frame"), Color.yellow)} {borderData.GetUnlockInfo()}" + $"<sprite=10>";
        }
    }

    Selectable CreateButton(IconData iconData)
    {
        // The parent is chosen by IsBorder, so each entry lands in its own grid.
        Button button = Instantiate(baseButton, iconData.IsBorder ? bordersParent : iconsParent);
        Image bImage = button.GetComponent<Image>();
        bImage.sprite = iconData.Image;
        // The lambdas capture the parameter, which shadows the field, so each button keeps its own
        // entry; locked entries are drawn at 25% alpha and only preview on click.
        if (iconData.Unlocked)
        {
            button.onClick.AddListener(() => Select(iconData));
        }
        else
        {
            button.onClick.AddListener(() => LoadIconBorder(iconData));
            bImage.SetAlpha(0.25f);
        }
        button.gameObject.SetActive(true);

        return button;
    }

}


/// <summary>
/// The static field is set in Start rather than Awake, so it stays null until this object's Start
/// has run.
/// </summary>
public class ShopMenuButton : MonoBehaviour
{
    public static ShopMenuButton instance;

    private void Start()
    {
        instance = this;
    }
}
