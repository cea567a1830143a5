/*
 * Holds a map node's saved data and the behaviour that shows and drives one node on the map
 * screen. LoadSaveData or SetUp assign type and enterability; SetButton then picks the node's off
 * and active sprites and its interactivity. One frame later it tints the icon from reachability,
 * visit state and the current map layer. A first click selects a node, giving it a yellow
 * highlight and an endless pulse and clearing whichever node the static CurrentSelected held; a
 * second click on the same node hands it to MapGenerator. Hovering or ShowTooltip fills the shared
 * tooltip with localized text chosen by node type.
 */
using System.Collections;
using System.Collections.Generic;
using Audio;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BRAVETOR.Levels
{
    /// <summary>
    /// Position is stored as xPos and yPos; Pos is only a JsonIgnore'd Vector2 view over them, so
    /// JSON carries the two floats.
    /// </summary>
    [System.Serializable]
    public class MapNodeData
    {
        public int ID;
        public float xPos;
        public float yPos;
        public NodeTypes Type;
        public string HeroTheme;
        public List<int> Connections = new List<int>();
        public bool CanEnter;
        public int Layer;
        public bool Visited;
        /// <summary>
        /// Shared by all instances: each new MapNodeData takes the current value as its ID and then
        /// increments it. With CounterID at 5, three new nodes get IDs 5, 6 and 7 and leave it at
        /// 8. Newtonsoft's default deserialization also runs the constructor, so loading consumes a
        /// number before the saved ID overwrites the field.
        /// </summary>
        public static int CounterID;
        
        [JsonIgnore]
        public Vector2 Pos
        {
            get
            {
                return new Vector2(this.xPos, this.yPos);
            }
            set
            {
                this.xPos = value.x;
                this.yPos = value.y;
            }
        }

        public MapNodeData()
        {
            ID = CounterID;
            CounterID++;
        }
    }
    
    /// <summary>
    /// Alternative node record with Pos held directly as a Vector2, no HeroTheme and no
    /// counter-assigned ID.
    /// </summary>
    [System.Serializable]
    public class MapNodeDataRework
    {
        public int ID;
        public Vector2 Pos;
        public List<int> Connections;
        public NodeTypes Type;
        public bool CanEnter;
        public int Layer;
        public bool Visited;
    }
    
    
    public class MapNode : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler, ITooltipHaver
    {
        [SerializeField] private BounceOnHover bounceOnHover;
        [SerializeField] public GameObject eliteInterface;
        [SerializeField] public SpriteRenderer eliteHeroIcon;
        [SerializeField] private Sprite eliteNodeSelectedIcon;
        [SerializeField] public SpriteRenderer eliteBg;
        [SerializeField] private GameObject defaultNodeIcon;
        [SerializeField] private AudioClip clickSound;
        [SerializeField] private Sprite[] sprites;
        /// <summary>
        /// Whether the node can be entered now; it drives button interactability, the hover bounce
        /// and the active sprite, and StageEnter clears it so a node is entered at most once.
        /// </summary>
        public bool CanEnter;
        public List<MapNode> ConnectedNodes;
        public int Layer;
        public RectTransform RectTransform;
        public NodeTypes Type;
        public bool Visited;

        [SerializeField] private AudioClip openSound;
        /// <summary>
        /// The selected node pulses between originalScale and 1.3 times it, 0.8 s each way, so one
        /// full pulse takes 1.6 s.
        /// </summary>
        private float valueScale = 1.3f;
        private float duration = 0.8f;
        public int ID;
        private Sprite activeSprite;
        private Button button;

        private Sprite offSprite;

        /// <summary>
        /// Set only by LoadSaveData; UpdateSpriteRoutine reads its HeroTheme for elite nodes, so an
        /// elite node needs LoadSaveData to have run first.
        /// </summary>
        public MapNodeData MapNodeData;
        public SpriteRenderer renderer;
        public bool isVisualActive;
        /// <summary>
        /// Reset to false on every enable and never set true here. While it is false the icon is
        /// drawn at 0.2 alpha, unless the current layer is 0 or below or equals layersPerAct.
        /// </summary>
        public bool Reachable;
        /// <summary>
        /// The single selected node across all map nodes; Click uses it both to undo the previous
        /// selection and to detect a second click.
        /// </summary>
        public static MapNode CurrentSelected;
        /// <summary>
        /// When true in the Tutorial game mode, Click ignores input entirely.
        /// </summary>
        public static bool TutorialLocked;
        
        /// <summary>
        /// Captured in Start before any pulse; it is the pulse base and is restored when another
        /// node takes the selection.
        /// </summary>
        private Vector3 originalScale;

        private void Awake()
        {
            // SetButton and UpdateSpriteRoutine use these cached components, so SetUp and
            // LoadSaveData must run after Awake. renderer is the first SpriteRenderer found in the
            // children, which may differ from the first child's renderer that HighLightSelection
            // tints.
            RectTransform = GetComponent<RectTransform>();
            button = GetComponent<Button>();
            renderer = GetComponentInChildren<SpriteRenderer>();
        }

        private void Start()
        {
            originalScale = transform.localScale;
        }

        private void OnEnable()
        {
            Reachable = false;
        }

        public void Connect(MapNode connectedNode)
        {
            ConnectedNodes.Add(connectedNode);
        }

        /// <summary>
        /// Used for fresh nodes; unlike LoadSaveData it leaves ID, Layer, Visited and position as
        /// they were.
        /// </summary>
        public void SetUp(NodeTypes forcedType, bool canEnter = false)
        {
            CanEnter = canEnter;
            Type = forcedType;

            SetButton();
        }
        
        /// <summary>
        /// SetButton runs last so that sprites and interactivity reflect the loaded values; the
        /// data reference is kept for the elite HeroTheme lookup.
        /// </summary>
        public void LoadSaveData(MapNodeData data)
        {
            this.MapNodeData = data;
            ID = data.ID;
            RectTransform.anchoredPosition = data.Pos;
            Type = data.Type;
            CanEnter = data.CanEnter;
            Layer = data.Layer;
            Visited = data.Visited;
            SetButton();
        }

        /// <summary>
        /// Closes the tooltip, plays the click and passes this node to MapProgress, then clears
        /// CanEnter so repeated calls do nothing.
        /// </summary>
        public void StageEnter()
        {
            if (!CanEnter) return;
            TooltipManager.Instance?.End();
            SoundManager.Play(clickSound, AudioVolumes.ShopVolume, false);
            MapProgress.Instance.PrepareRoomData(this);
            CanEnter = false;
        }

        public void Click()
        {
            if (WickedSaveManager.CurrentGameMode == "Tutorial" && TutorialLocked)
            {
                return;
            }
            else if (CurrentSelected == this)
            {
                // A second click on the already-selected node confirms it and changes nothing
                // visually.
                MapGenerator.instance.ContinueWithNode();
                return;
            }
            else if (CurrentSelected != null)
            {
                // Stopping mid-lerp would leave the previous node at an in-between size, so its
                // scale is snapped back and its highlight cleared.
                CurrentSelected.StopAllCoroutines();
                CurrentSelected.gameObject.transform.localScale = CurrentSelected.originalScale;
                CurrentSelected.HighLightSelection(false);
            }

            // The pulse runs until StopAllCoroutines is called on this node, which happens when
            // another node is clicked.
            StartCoroutine(ScaleCoroutine());

            HighLightSelection(true);
            CurrentSelected = this;
            MapGenerator.instance.SelectNode();
        }

        public void HighLightSelection(bool value)
        {
            // Tints the first child's sprite: white always, then yellow when selected.
            SpriteRenderer spriteRenderer = gameObject.transform.GetChild(0).GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                spriteRenderer.color = Color.white;
                if (value) spriteRenderer.color = Color.yellow;
            }
        }

        /// <summary>
        /// Maps Type to a pair of sprites indices, off then active: Combat 0/1, Elite 2/3, Boss
        /// 4/5, Mystery 6/7, Treasure 8/9, EventNode 10/11. Any other type, such as Shop, keeps
        /// whatever sprites were set before.
        /// </summary>
        private void SetButton()
        {
            switch (Type)
            {
                case NodeTypes.Combat:
                    offSprite = sprites[0];
                    activeSprite = sprites[1];
                    break;
                case NodeTypes.Elite:
                    offSprite = sprites[2];
                    activeSprite = sprites[3];
                    // Elite nodes swap the default icon for the elite interface and use the
                    // selected background while enterable.
                    eliteInterface.SetActive(true);
                    defaultNodeIcon.SetActive(false);
                    if (CanEnter)
                        eliteBg.sprite = eliteNodeSelectedIcon;
                    break;
                case NodeTypes.Boss:
                    offSprite = sprites[4];
                    activeSprite = sprites[5];
                    break;
                case NodeTypes.Mystery:
                    offSprite = sprites[6];
                    activeSprite = sprites[7];
                    break;
                case NodeTypes.Treasure:
                offSprite = sprites[8];
                activeSprite = sprites[9];
                break;
                case NodeTypes.EventNode:
                    offSprite = sprites[10];
                    activeSprite = sprites[11];
                break;
                default:
                    break;
            }

                bounceOnHover.enabled = CanEnter;
                button.interactable = CanEnter;

            // An enterable node on layer 1 disables the map's back button.
            if (Layer == 1 && CanEnter == true)
            {
                MapGenerator.DisableBackButton();
            }

            // Sprite and tint are deferred to the end of the frame, so they read Reachable and the
            // layer info as they stand then.
            StartCoroutine(UpdateSpriteRoutine());
        }

        /// <summary>
        /// Alpha is chosen in three steps, and the last one that applies wins. First it is 1 if the
        /// node is enterable and unvisited, else 0.2. Next it becomes 0.2 if the node is
        /// unreachable or the current layer is at or above the node's layer; otherwise an unvisited
        /// node gets 1. Finally it is 1 whenever the current layer is 0 or below or equals
        /// layersPerAct. A reachable, unvisited layer-3 node ends opaque at current layer 2 and at
        /// 0.2 at current layer 3, unless 3 equals layersPerAct.
        /// </summary>
        IEnumerator UpdateSpriteRoutine()
        {
            yield return new WaitForEndOfFrame();

            renderer.sprite = CanEnter ? activeSprite : offSprite;

            Color rendererColor =
                CanEnter && !Visited ? Color.white : new Color(1.0f, 1.0f, 1.0f, 0.2f);
            
            if (!Reachable || MapGlobalInfo.GetCurrentLayer() >= this.Layer)
            {
                rendererColor = new Color(1.0f, 1.0f, 1.0f, 0.2f);
            }
            else
            {
                if (!Visited)
                    rendererColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }

            if (MapGlobalInfo.GetCurrentLayer() <= 0 || MapGlobalInfo.GetCurrentLayer() == MapGenerator.instance.layersPerAct)
            {
                rendererColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }

            if (Type == NodeTypes.Elite)
            {
                eliteBg.color = rendererColor;
                
                string heroThemeID = this.MapNodeData.HeroTheme;
                
                // A missing hero yields a null sprite through the null-conditional rather than an
                // exception here.
                Sprite sprite = HeroDataManager.Instance.GetHeroByID(heroThemeID)
                    ?.Sprite;

                this.SetEliteHeroIcon(sprite); 
                eliteHeroIcon.GetComponent<SpriteRenderer>().color = rendererColor;
            }
            else
            {
                defaultNodeIcon.GetComponent<SpriteRenderer>().color = rendererColor;
            }
        }

        public void SetEliteHeroIcon(Sprite _sprite)
        {
            eliteHeroIcon.sprite = _sprite;
        }

        /// <summary>
        /// Plays the open sound for every node, enterable or not. Tooltip keys are "nodeTitle_" and
        /// "nodeDesc_" plus the type, and event nodes use InteractionNodeData's active event key,
        /// so every event node shows the same text. Other types, such as none matched, get an empty
        /// tooltip.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            SoundManager.Play(openSound, AudioVolumes.ShopVolume, false);
            if (Type == NodeTypes.Combat)
            {
                string title = Lean.Localization.LeanLocalization.GetTranslationText("nodeTitle_Combat");
                string description = Lean.Localization.LeanLocalization.GetTranslationText("nodeDesc_Combat");
                TooltipManager.Instance?.SetUp(title, "", "", description, 0);
            } 
            else if (Type == NodeTypes.Elite)
            {
                string title = Lean.Localization.LeanLocalization.GetTranslationText("nodeTitle_Elite");
                string description = Lean.Localization.LeanLocalization.GetTranslationText("nodeDesc_Elite");
                TooltipManager.Instance?.SetUp(title, "", "", description, 0);
            } 
            else if (Type == NodeTypes.Shop)
            {
                
                string title = Lean.Localization.LeanLocalization.GetTranslationText("nodeTitle_Shop");
                string description = Lean.Localization.LeanLocalization.GetTranslationText("nodeDesc_Shop");
                TooltipManager.Instance?.SetUp(title, "", "", description, 0);
            } 
            else if (Type == NodeTypes.Boss)
            {
                string title = Lean.Localization.LeanLocalization.GetTranslationText("nodeTitle_Boss");
                string description = Lean.Localization.LeanLocalization.GetTranslationText("nodeDesc_Boss");
                TooltipManager.Instance?.SetUp(title, "", "", description, 0);
            } 
            else if (Type == NodeTypes.Mystery)
            {
                string title = Lean.Localization.LeanLocalization.GetTranslationText("nodeTitle_Mystery");
                string description = Lean.Localization.LeanLocalization.GetTranslationText("nodeDesc_Mystery");
                TooltipManager.Instance?.SetUp(title, "", "", description, 0);
            }
            else if (Type == NodeTypes.Treasure)
            {
                string title = Lean.Localization.LeanLocalization.GetTranslationText("nodeTitle_Treasure");
                string description = Lean.Localization.LeanLocalization.GetTranslationText("nodeDesc_Treasure");
                TooltipManager.Instance?.SetUp(title, "", "", description, 0);
            }
            else if (this.Type == NodeTypes.EventNode)
            {
                string title = Lean.Localization.LeanLocalization.GetTranslationText("nodeTitle_" + InteractionNodeData.Instance.activeEventKey);
                string description = Lean.Localization.LeanLocalization.GetTranslationText("nodeDesc_" + InteractionNodeData.Instance.activeEventKey);
                TooltipManager.Instance?.SetUp(title, "", "", description, 0);
            }
            else
            {
                TooltipManager.Instance?.SetUp("", "", "", "", 0);
            }
        }

        public void OnDrop(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            TooltipManager.Instance?.End();
        }

        /// <summary>
        /// Same text selection as OnPointerEnter, but the tooltip controller is first moved to this
        /// node's position and no sound plays; HideTooltip closes it.
        /// </summary>
        public void ShowTooltip()
        {
            TooltipManager.SetControllerPosition(this.transform.position);
            
            if (Type == NodeTypes.Combat)
            {
                string title = Lean.Localization.LeanLocalization.GetTranslationText("nodeTitle_Combat");
                string description = Lean.Localization.LeanLocalization.GetTranslationText("nodeDesc_Combat");
                TooltipManager.Instance?.SetUp(title, "", "", description, 0);
            } 
            else if (Type == NodeTypes.Elite)
            {
                string title = Lean.Localization.LeanLocalization.GetTranslationText("nodeTitle_Elite");
                string description = Lean.Localization.LeanLocalization.GetTranslationText("nodeDesc_Elite");
                TooltipManager.Instance?.SetUp(title, "", "", description, 0);
            } 
            else if (Type == NodeTypes.Shop)
            {
                string title = Lean.Localization.LeanLocalization.GetTranslationText("nodeTitle_Shop");
                string description = Lean.Localization.LeanLocalization.GetTranslationText("nodeDesc_Shop");
                TooltipManager.Instance?.SetUp(title, "", "", description, 0);
            } 
            else if (Type == NodeTypes.Boss)
            {
                string title = Lean.Localization.LeanLocalization.GetTranslationText("nodeTitle_Boss");
                string description = Lean.Localization.LeanLocalization.GetTranslationText("nodeDesc_Boss");
                TooltipManager.Instance?.SetUp(title, "", "", description, 0);
            } 
            else if (Type == NodeTypes.Mystery)
            {
                string title = Lean.Localization.LeanLocalization.GetTranslationText("nodeTitle_Mystery");
                string description = Lean.Localization.LeanLocalization.GetTranslationText("nodeDesc_Mystery");
                TooltipManager.Instance?.SetUp(title, "", "", description, 0);
            }
            else if (Type == NodeTypes.Treasure)
            {
                string title = Lean.Localization.LeanLocalization.GetTranslationText("nodeTitle_Treasure");
                string description = Lean.Localization.LeanLocalization.GetTranslationText("nodeDesc_Treasure");
                TooltipManager.Instance?.SetUp(title, "", "", description, 0);
            }
            else if (this.Type == NodeTypes.EventNode)
            {
                string title = Lean.Localization.LeanLocalization.GetTranslationText("nodeTitle_" + InteractionNodeData.Instance.activeEventKey);
                string description = Lean.Localization.LeanLocalization.GetTranslationText("nodeDesc_" + InteractionNodeData.Instance.activeEventKey);
                TooltipManager.Instance?.SetUp(title, "", "", description, 0);
            }
            else
            {
                TooltipManager.Instance?.SetUp("", "", "", "", 0);
            }
        }

        public void HideTooltip()
        {
            TooltipManager.Instance?.End();
        }

        /// <summary>
        /// Loops forever, waiting on each nested ScaleTo in turn; StopAllCoroutines stops both this
        /// loop and the running ScaleTo.
        /// </summary>
        IEnumerator ScaleCoroutine()
        {
            while (true)
            {
                yield return StartCoroutine(ScaleTo(originalScale * valueScale, duration));
                yield return StartCoroutine(ScaleTo(originalScale, duration));
            }
        }

        /// <summary>
        /// Lerps from the current scale, not originalScale, then snaps to the exact target because
        /// elapsed time overshoots. With time 0.8 and 0.1 s frames, t runs 0, 0.125 … 0.875 before
        /// the snap.
        /// </summary>
        IEnumerator ScaleTo(Vector3 targetScale, float time)
        {
            Vector3 startScale = this.transform.localScale;
            float elapsedTime = 0;

            while (elapsedTime < time)
            {
                this.transform.localScale = Vector3.Lerp(startScale, targetScale, elapsedTime / time);
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            this.transform.localScale = targetScale;
        }
    }
}
