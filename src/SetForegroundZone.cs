/*
 * Picks the foreground art for the current map zone and applies it to whichever of a UI Image and
 * a SpriteRenderer is assigned. The foregrounds list holds two sprites per zone: the even entry
 * for normal use and the odd one for when MapGlobalInfo.IsLayerLast(1) is true. Start applies
 * MapGlobalInfo.zone, and the static Instance set in Awake lets other code call SetForeground
 * later. When event overlays are active and the XmasEvent modifier is on, an overlay prefab is
 * added as a child of the foreground.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

    public class SetForegroundZone : MonoBehaviour
    {
        [SerializeField] private Image foreground;
        [SerializeField] private SpriteRenderer foregroundSp;
        [SerializeField] private List<Sprite> foregrounds = new List<Sprite>();
        public static SetForegroundZone Instance;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            SetForeground(MapGlobalInfo.zone);
        }

        /// <summary>
        /// Zones map to pair indices Noone 0, Forest 1, Frost 2, Deep 3, Koiland 4, Dreek 5; any
        /// other ZoneId leaves the foreground as it was.
        /// </summary>
        public void SetForeground(ZoneId zone)
        {
            switch (zone)
            {
                case ZoneId.Noone:
                    if(foreground != null)
                    SetForegroundImage(0);
                    if(foregroundSp != null)
                    SetForegroundSprite(0);
                    break;
                case ZoneId.Forest:
                    if (foreground != null)
                        SetForegroundImage(1);
                    if (foregroundSp != null)
                        SetForegroundSprite(1);
                    break;
                case ZoneId.Frost:
                    if (foreground != null)
                        SetForegroundImage(2);
                    if (foregroundSp != null)
                        SetForegroundSprite(2);
                    break;
                case ZoneId.Deep:
                    if (foreground != null)
                        SetForegroundImage(3);
                    if (foregroundSp != null)
                        SetForegroundSprite(3);
                    break;
                case ZoneId.Koiland:
                    if (foreground != null)
                        SetForegroundImage(4);
                    if (foregroundSp != null)
                        SetForegroundSprite(4);
                    break;
                case ZoneId.Dreek:
                    if (foreground != null)
                        SetForegroundImage(5);
                    if (foregroundSp != null)
                        SetForegroundSprite(5);
                    break;
            }
        }

        /// <summary>
        /// Frost gives index 2, which uses entries 4 and 5, so the list needs at least 6 sprites
        /// for the last-layer art.
        /// </summary>
        private void SetForegroundImage(int _index)
        {
            // Short lists are logged rather than throwing, and the previous sprite stays in place.
            if (foregrounds.Count > _index * 2)
            {
                foreground.sprite = foregrounds[_index * 2];
            }
            else
            {
                Debug.Log("Missing foreground image!");
            }
            if (foregrounds.Count <= (_index * 2) + 1)
            {
                Debug.Log("Missing foreground image!");
            }
            // Replaces the base sprite on the last layer, but only if the odd entry exists.
            if (MapGlobalInfo.IsLayerLast(1) && foregrounds.Count > (_index * 2) + 1)
            {
                foreground.sprite = foregrounds[(_index * 2) + 1];
            }
            // Keeps the current tint and raises alpha so the foreground shows fully.
            foreground.color = new Color(foreground.color.r, foreground.color.g, foreground.color.b, 255);

            if (InteractionNodeData.Instance.eventOverlaysActive &&
                DifficultyManager.GetModifierStatus(DifficultyModifierOptions.XmasEvent))
            {
                // Each call adds another overlay child; nothing here removes earlier ones.
                Instantiate(InteractionNodeData.Instance.eventOverlayImage, foreground.transform);
            }
        }

        /// <summary>
        /// Unlike the Image path, this indexes without checking the count, so a short list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void SetForegroundSprite(int _index)
        {
            foregroundSp.sprite = foregrounds[_index * 2];
            if (MapGlobalInfo.IsLayerLast(1))
            {
                foregroundSp.sprite = foregrounds[(_index * 2) + 1];
            }
            foregroundSp.color = new Color(foregroundSp.color.r, foregroundSp.color.g, foregroundSp.color.b, 255);

            if(InteractionNodeData.Instance.eventOverlaysActive && DifficultyManager.GetModifierStatus(DifficultyModifierOptions.XmasEvent))
            {
                Instantiate(InteractionNodeData.Instance.eventOverlaySprite, foregroundSp.transform);
            }
        }
    }
