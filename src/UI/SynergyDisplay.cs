/*
 * UI cell for one synergy and its current count. Initialize fills it with the icon, a row of node
 * sprites and a label built from tooltip text. Pointer enter plays a hover sound and, in classic
 * tooltip mode, shows the main tooltip. Pointer up and the joystick path show the side tooltip
 * instead. The handlers that check synergy do nothing until Initialize has stored one.
 */
using Data;
using Synergies;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class SynergyDisplay : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ITooltipHaver, IPointerUpHandler
    {
        [SerializeField] private Image icon;
        [SerializeField] private Image iconShade;
        [SerializeField] private System.Collections.Generic.List<Image> nodes;
        [SerializeField] private System.Collections.Generic.List<Sprite> nodeColors;
        private int amount;
        private SynergyData synergy;
        private SynergyWindow window;

        [SerializeField] TextMeshProUGUI nameSynergy;

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (synergy)
            {
                AudioMenuOpener.Play(SoundType.Hover);

                if (ClassicTooltips.Enabled)
                    ShowTooltip();
               
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            TooltipManager.Instance.End();
        }

        public void Initialize(SynergyData synergy, int amount, SynergyWindow window)
        {
            this.amount = amount;
            this.window = window;
            this.synergy = synergy;
            icon.color = synergy.Color;
            icon.sprite = synergy.Sprite;

            // The shade covers the icon only when the count is zero.
            iconShade.gameObject.SetActive(amount == 0);
            nameSynergy.text = synergy.Name;

            // Count 1 uses nodeColors[1], count 4 uses nodeColors[3] and any other count uses
            // nodeColors[2], so nodeColors needs four entries.
            var sprite = amount switch
            {
                1 => nodeColors[1],
                4 => nodeColors[3],
                _ => nodeColors[2]
            };

            int i;
            // The first amount nodes take that sprite and the rest take nodeColors[0]. With count
            // 2, nodes 0 and 1 are filled and the others get nodeColors[0]. A count above
            // nodes.Count throws.
            for (i = 0; i < amount; i++)
            {
                nodes[i].sprite = sprite;
            }
            for (; i < nodes.Count; i++)
            {
                nodes[i].sprite = nodeColors[0];
            }

            // The label ends up showing this formatted tooltip text, after color tags are
            // replaced, instead of the plain name set above.
            string tooltipValue = ClassicTooltips.Enabled
                ? TooltipTextFormatting.SetUpSynergy(synergy, amount)[0].Item2
                : TooltipManager.Instance.SetUpSynergy(synergy, amount);


            nameSynergy.text = SideToolTipManager.ReplaceColors(tooltipValue);
            nameSynergy.color = Color.white;

        }

        #region Tooltip

        public void ShowTooltip()
        {
            if (!synergy) return;
            TooltipManager.SetControllerPosition(transform.position);
            TooltipManager.Instance.SetUpSynergy(synergy, amount);            
        }

        public void HideTooltip()
        {
            TooltipManager.Instance.End();
        }
        
        public void ShowTooltipJoystick()
        {
            if (synergy)
                SideToolTipManager.Instance.SetUpSynergy(synergy, amount);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (synergy)
                SideToolTipManager.Instance.SetUpSynergy(synergy, amount);
        }

        #endregion
    }
}
