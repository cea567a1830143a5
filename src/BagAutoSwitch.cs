/*
 * Switches a bag panel between showing its bag objects and showing its token objects, and exposes
 * itself through a static Instance set in Start. In classic tooltip mode it forces the token view,
 * hides extra objects and uses a CanvasGroup to make the whole panel invisible and
 * non-interactive. Clicking TokenButton notifies token listeners and ends the token tutorial.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BagAutoSwitch : MonoBehaviour
{
    [SerializeField] private List<GameObject> bagObjects = new();
    [SerializeField] private List<GameObject> tokenObjects = new();
    [SerializeField] private List<GameObject> hideInClassic = new();

    public Button TokenButton;
    public static BagAutoSwitch Instance;

    void Start()
    {
        Instance = this;

        TokenButton.onClick.AddListener(EndTutorial);

        if (ClassicTooltips.Enabled)
        {
            BagForceAutoSwitch();
            hideInClassic.ForEach(x => x.SetActive(false));
            if (!TryGetComponent(out CanvasGroup group))
            {
                group = gameObject.AddComponent<CanvasGroup>();

            }
            group.alpha = 0;
            group.interactable = false;
            group.blocksRaycasts = false;
        }
    }
    public void BagForceAutoSwitch()
    {
        bagObjects.ForEach(x => x.SetActive(false));
        tokenObjects.ForEach(x => x.SetActive(true));
    }
    /// <summary>
    /// Turns the bag objects on and the token objects off, the reverse of BagForceAutoSwitch. It
    /// does nothing in classic mode, so the state forced in Start holds.
    /// </summary>
    public void ShowTokens()
    {
        if (ClassicTooltips.Enabled) return;

        bagObjects.ForEach(x => x.SetActive(true));
        tokenObjects.ForEach(x => x.SetActive(false));
    }

    private void EndTutorial()
    {

        ShopData.Instance.OnTokensChange?.Invoke();
        TutorialFlow.EndTutorial(TutorialFlow.TutorialType.GET_TOKEN);
    }
}
