/*
 * Keeps one persistent tooltip panel, fills it with localized text and moves it on screen every
 * frame. The setup methods start with BasicSetup, which marks the panel active and clears earlier
 * content. They then instantiate a column prefab under listBase and cell prefabs under each
 * column, and fill the cells from translation keys, usually the key itself plus the suffixes "1",
 * "2" and "3". Preset-driven paths walk a TooltipColumnOrder, then each TooltipColumnSetup, then
 * each TooltipPreset, and pick an attribute controller for every cell. While active, Update places
 * moveContainer at a corner, the pointer or the controller selection and fades it in; End, also
 * run on every scene change, hides and clears it. When ClassicTooltips is off, titles and some
 * text go to the side tooltip panel instead of the cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lean.Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

/// <summary>
/// Scene-surviving singleton; setup calls may come from any scene, and Instance must be set by
/// Awake before TooltipActive or any caller uses it.
/// </summary>
public class TooltipManager : MonoBehaviour
{
	/// <summary>
	/// Parent of every column instance; its CanvasGroup drives the fade, and ClearTexts destroys
	/// everything beneath it.
	/// </summary>
	[SerializeField] public GameObject listBase;

	/// <summary>
	/// One instance of this prefab is created per tooltip column, parented to listBase.
	/// </summary>
	[SerializeField] public TooltipColumnController listContainerPrefab;

	/// <summary>
	/// Cell prefabs returned by GetPresetBasedOnType; the base prefab is also the fallback for
	/// basic and any type without its own prefab.
	/// </summary>
	[SerializeField] public GameObject tooltipPresetBase;

	[SerializeField] public GameObject tooltipPresetHero;

	[SerializeField] public GameObject tooltipPresetSkill;

	[SerializeField] public GameObject tooltipPresetSkillLocked;

	[SerializeField] public GameObject tooltipPresetBuff;

	[SerializeField] public GameObject tooltipPresetItem;

	[SerializeField] public GameObject tooltipPresetPet;

	/// <summary>
	/// The object Update repositions; its RectTransform pivot is rewritten by each follow method,
	/// so pivot values set elsewhere do not last.
	/// </summary>
	[SerializeField] public GameObject moveContainer;

	/// <summary>
	/// Its worldCamera is reset to Camera.main in BasicSetup and every follow method, so it keeps
	/// up with a main camera replaced by a scene load.
	/// </summary>
	[SerializeField] public Canvas canvas;

	/// <summary>
	/// Fade rate per second of unscaled time; at 10 and a 1/60 s frame, alpha closes one sixth of
	/// its remaining gap to 1 each frame.
	/// </summary>
	[SerializeField] private float showUpSpeed = 10f;

	[SerializeField] public bool showAdvancedTooltips;

	/// <summary>
	/// Set by BasicSetup and cleared by End; Update does nothing while it is false.
	/// </summary>
	private bool isActive;

	private Camera cam;

	private CanvasGroup canvasGroup;

	/// <summary>
	/// Width added to each cell by SetRectSize when the font slider is above 0.3.
	/// </summary>
	private int extraSizeOption = 159;

	/// <summary>
	/// Assigned by the first Awake; TooltipActive dereferences it, so it must exist before that
	/// property is read.
	/// </summary>
	public static TooltipManager Instance;

	/// <summary>
	/// World-space selection point for controller navigation, written by SetControllerPosition and
	/// read by FollowControllerPosition.
	/// </summary>
	private static Vector3 ControllerSelectPosition;

	/// <summary>
	/// When it has a value, FollowMouse pins one horizontal edge of the tooltip at this screen x
	/// instead of placing it beside the pointer; End sets it back to null.
	/// </summary>
	private float? anchorEdgeScreenX;

	/// <summary>
	/// Chooses which edge the anchor pins: true pins the left edge, false the right edge.
	/// </summary>
	private bool anchorLeftEdge;

	/// <summary>
	/// Read by SetUpWithPreset to pick the cell setup variant; no shown code assigns or clears it.
	/// </summary>
	public bool DreekTooltipContext;

	/// <summary>
	/// One-shot flag: the next basic cell built by SetUpWithPreset uses the SHRINE side type, then
	/// it is cleared.
	/// </summary>
	public bool ShrineContext;

	/// <summary>
	/// One-shot flag: the next basic cell built by SetUpWithPreset uses the SYNERGIES side type,
	/// then it is cleared.
	/// </summary>
	public bool SinergyContext;

	public static bool TooltipActive => Instance.isActive;

	/// <summary>
	/// One cell request, a type plus translation key, turned into a preset component by
	/// GenerateColumnSetUp.
	/// </summary>
	[Serializable]
	public class TooltipTypeKey
	{
		public TooltipType Type;

		public string TooltipKey = "";

		public TooltipTypeKey(TooltipType type, string tooltipKey)
		{
			Type = type;
			TooltipKey = tooltipKey;
		}

		/// <summary>
		/// Leaves Type at the default TooltipType value, the enum member with value 0.
		/// </summary>
		public TooltipTypeKey(string tooltipKey)
		{
			TooltipKey = tooltipKey;
		}
	}

	/// <summary>
	/// Overwrites z with -10 before storing, so any depth the caller passes is discarded.
	/// </summary>
	public static void SetControllerPosition(Vector3 pos)
	{
		pos.z = -10f;
		ControllerSelectPosition = pos;
	}

	/// <summary>
	/// A second manager destroys its own GameObject and returns before touching Instance, so the
	/// first one stays in charge.
	/// </summary>
	private void Awake()
	{
		if (Instance != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		Instance = this;
		UnityEngine.Object.DontDestroyOnLoad(this);
		// The fade in Update works on this CanvasGroup, so listBase must carry one.
		canvasGroup = listBase.GetComponent<CanvasGroup>();
	}

	private void Start()
	{
		// Each scene change runs End, so a tooltip shown in the old scene is hidden and its cells
		// are removed.
		SceneManager.activeSceneChanged += ChangedActiveScene;
	}

	private void ChangedActiveScene(Scene previousScene, Scene nextScene)
	{
		End();
	}

	/// <summary>
	/// Placement priority: a font slider above 0.6 pins the tooltip to the corner; otherwise an
	/// active mouse makes it follow the pointer; otherwise it follows the controller selection.
	/// </summary>
	private void Update()
	{
		if (isActive)
		{
			if (SliderFontSize.currentValue > 0.6f)
			{
				FollowCorner();
			}
			else if (InputManager.IsMouseActive)
			{
				FollowMouse();
			}
			else
			{
				FollowControllerPosition();
			}
			// Mathf.Lerp clamps t to [0,1], so alpha only approaches 1 gradually unless
			// showUpSpeed times the frame time reaches 1, in which case it snaps straight to 1.
			if (canvasGroup.alpha != 1f)
			{
				canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, 1f, showUpSpeed * Time.unscaledDeltaTime);
			}
		}
	}

	/// <summary>
	/// Sets the pivot to the top-left corner, then places the container at ScaledCornerController
	/// when one exists, else at viewport point (0,1), the top-left of the camera view, with z
	/// flattened to 0.
	/// </summary>
	private void FollowCorner()
	{
		cam = Camera.main;
		canvas.worldCamera = cam;
		RectTransform containerRect = moveContainer.GetComponent<RectTransform>();
		if (containerRect != null)
		{
			containerRect.pivot = new Vector2(0f, 1f);
		}
		Vector3 position;
		if (ScaledCornerController.Instance != null)
		{
			position = ScaledCornerController.Instance.transform.position;
			position.z = 0f;
			moveContainer.transform.position = position;
			return;
		}
		position = cam.ViewportToWorldPoint(Vector3.up);
		position.z = 0f;
		moveContainer.transform.position = position;
	}

	/// <summary>
	/// A pressed touch takes priority over the mouse; with neither a pressed touch nor a mouse, the
	/// method returns and the container keeps its last position.
	/// </summary>
	private void FollowMouse()
	{
		cam = Camera.main;
		canvas.worldCamera = cam;
		Vector2 pointerScreenPosition;
		if (Touchscreen.current != null && Touchscreen.current.primaryTouch.press.isPressed)
		{
			pointerScreenPosition = Touchscreen.current.primaryTouch.position.ReadValue();
		}
		else
		{
			if (!(Mouse.current != null))
			{
				return;
			}
			pointerScreenPosition = Mouse.current.position.ReadValue();
		}
		// The screen point is converted at near-clip depth, so x and y land on the camera's near
		// plane.
		Vector3 pointerWorldPosition = cam.ScreenToWorldPoint(new Vector3(pointerScreenPosition.x, pointerScreenPosition.y, cam.nearClipPlane));
		RectTransform containerRect = moveContainer.GetComponent<RectTransform>();
		// Anchored mode: pivot x is 0 for a pinned left edge and 1 for a pinned right edge, and
		// pivot y is the pointer's share of screen height, so a pointer at y 270 of 1080 gives
		// pivot y 0.25 and the tooltip extends mostly above the pointer.
		if (anchorEdgeScreenX.HasValue)
		{
			if (containerRect != null)
			{
				containerRect.pivot = new Vector2(anchorLeftEdge ? 0f : 1f, pointerScreenPosition.y / (float)cam.pixelHeight);
			}
			// The anchor x is converted at the pointer's screen y and only its world x is used;
			// the world y comes from the pointer.
			float anchorWorldX = cam.ScreenToWorldPoint(new Vector3(anchorEdgeScreenX.Value, pointerScreenPosition.y, cam.nearClipPlane)).x;
			moveContainer.transform.position = new Vector3(anchorWorldX, pointerWorldPosition.y, 0f);
		}
		else
		{
			// Unanchored mode opens the tooltip toward world x 0: pointer at x 3 gives pivot x 1
			// and a container x of 2.5, pointer at x -3 gives pivot x 0 and x -2.5.
			if (containerRect != null)
			{
				containerRect.pivot = new Vector2((pointerWorldPosition.x > 0f) ? 1f : 0f, pointerScreenPosition.y / (float)cam.pixelHeight);
			}
			moveContainer.transform.position = new Vector3(pointerWorldPosition.x - ((pointerWorldPosition.x > 0f) ? 0.5f : (-0.5f)), pointerWorldPosition.y, 0f);
		}
	}

	/// <summary>
	/// The anchor lasts until End clears it, across any number of setup calls in between.
	/// </summary>
	public void AnchorRightEdgeToScreenX(float screenX)
	{
		anchorEdgeScreenX = screenX;
		anchorLeftEdge = false;
	}

	public void AnchorLeftEdgeToScreenX(float screenX)
	{
		anchorEdgeScreenX = screenX;
		anchorLeftEdge = true;
	}

	/// <summary>
	/// Same side rule as the unanchored pointer case, applied to the stored selection point; pivot
	/// y is its screen height fraction using scaledPixelHeight.
	/// </summary>
	private void FollowControllerPosition()
	{
		cam = Camera.main;
		canvas.worldCamera = cam;
		Vector3 controllerSelectPosition = ControllerSelectPosition;
		Vector3 screenPosition = cam.WorldToScreenPoint(controllerSelectPosition);
		RectTransform containerRect = moveContainer.transform as RectTransform;
		if (containerRect != null)
		{
			containerRect.pivot = new Vector2((controllerSelectPosition.x > 0f) ? 1f : 0f, screenPosition.y / (float)cam.scaledPixelHeight);
		}
		moveContainer.transform.position = new Vector3(controllerSelectPosition.x - ((controllerSelectPosition.x > 0f) ? 0.5f : (-0.5f)), controllerSelectPosition.y, 0f);
	}

	/// <summary>
	/// Widens the cell by extraSizeOption unless the font slider is at or below 0.3, so 300 becomes
	/// 459; each call adds again, so it must run once per new cell.
	/// </summary>
	private void SetRectSize(TooltipCell tooltip)
	{
		if (!(SliderFontSize.currentValue <= 0.3f))
		{
			RectTransform cellRect = tooltip.GetComponent<RectTransform>();
			cellRect.sizeDelta = new Vector2(cellRect.sizeDelta.x + (float)extraSizeOption, cellRect.sizeDelta.y);
		}
	}

	/// <summary>
	/// Clamps a rect inside its canvas: the screen point is limited so the rect's pivot-based
	/// extent stays within the canvas size, then converted back to the parent's local space.
	/// </summary>
	public static void UIMustInScreen(RectTransform target, Canvas canvas)
	{
		RectTransform canvasRect = canvas.transform as RectTransform;
		RectTransform parentRect = target.parent.GetComponent<RectTransform>();
		// Screen-space overlay canvases must pass a null camera to RectTransformUtility; other
		// modes use the canvas camera.
		Camera camera = ((canvas.renderMode != RenderMode.ScreenSpaceOverlay) ? canvas.worldCamera : null);
		Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(camera, target.position);
		// With width 200 and pivot x 0.5 on a 1920-wide canvas, x is clamped into [100, 1820].
		float minX = target.pivot.x * target.rect.size.x;
		float maxX = canvasRect.rect.size.x - (1f - target.pivot.x) * target.rect.size.x;
		float minY = target.pivot.y * target.rect.size.y;
		float maxY = canvasRect.rect.size.y - (1f - target.pivot.y) * target.rect.size.y;
		screenPoint.x = Mathf.Clamp(screenPoint.x, minX, maxX);
		screenPoint.y = Mathf.Clamp(screenPoint.y, minY, maxY);
		RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRect, screenPoint, camera, out var localPoint);
		target.localPosition = localPoint;
	}

	/// <summary>
	/// Removes every descendant of listBase but keeps listBase itself; without a listBase it does
	/// nothing.
	/// </summary>
	private void ClearTexts()
	{
		if (!listBase)
		{
			return;
		}
		// Destroy takes effect at the end of the frame, so old cells briefly coexist with new
		// ones; callers must clear before instantiating, or the new cells would be collected here
		// too.
		foreach (Transform child in listBase.GetComponentsInChildren<Transform>())
		{
			if (child.gameObject != listBase)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Alpha 0 makes the next tooltip fade in from nothing; the anchor is dropped so the next
	/// tooltip starts pointer-relative.
	/// </summary>
	public void End()
	{
		isActive = false;
		anchorEdgeScreenX = null;
		if (canvasGroup != null)
		{
			canvasGroup.alpha = 0f;
		}
		ClearTexts();
	}

	/// <summary>
	/// Required first step of every build: marks the panel active, points the canvas at the current
	/// main camera, and clears old cells; alpha is left unchanged, so a fade from 0 only follows an
	/// End.
	/// </summary>
	public void BasicSetup()
	{
		isActive = true;
		cam = Camera.main;
		canvas.worldCamera = cam;
		ClearTexts();
	}

	/// <summary>
	/// Builds one column holding one base cell with four plain strings and the DONTSHOW side type.
	/// </summary>
	public void SetUp(string title, string synergy, string description = "", string small = "", float extraSize = 0f)
	{
		BasicSetup();
		TooltipColumnController tooltipColumnController = UnityEngine.Object.Instantiate(listContainerPrefab, listBase.transform.position, Quaternion.identity, listBase.transform);
		TooltipCell cell = UnityEngine.Object.Instantiate(tooltipPresetBase, tooltipColumnController.transform.position, Quaternion.identity, tooltipColumnController.transform).GetComponent<TooltipCell>();
		SetRectSize(cell);
		if (cell != null)
		{
			cell.SetUpCell(title, synergy, description, small, SideToolTipManager.SideToolTipType.DONTSHOW);
		}
	}

	/// <summary>
	/// Each field is a (basic, advanced) translation pair built from the same suffix on both keys,
	/// e.g. key "a" and keyAdvanced "b" give synergy from "a1" and "b1".
	/// </summary>
	public void SetUpShift(string key, string keyAdvanced, float extraSize = 0f)
	{
		var (title, titleAdvanced) = ShiftKeySetUp(key, keyAdvanced);
		var (synergy, synergyAdvanced) = ShiftKeySetUp(key + "1", keyAdvanced + "1");
		var (description, descriptionAdvanced) = ShiftKeySetUp(key + "2", keyAdvanced + "2");
		var (small, smallAdvanced) = ShiftKeySetUp(key + "3", keyAdvanced + "3");
		// In side-panel mode the side manager is reset and opened in this order before
		// SetUpBaseShift writes into it.
		if (!ClassicTooltips.Enabled)
		{
			SideToolTipManager.Instance.ResetText();
			SideToolTipManager.Instance.OpenSideToolDreekScore();
			SideToolTipManager.Instance.ResetText();
			SideToolTipManager.Instance.OpenSideToolTipDeity();
		}
		SetUpBaseShift((title, titleAdvanced), (synergy, synergyAdvanced), (description, descriptionAdvanced), (small, smallAdvanced), extraSize);
	}

	/// <summary>
	/// Classic mode hands both variants of every pair to the cell; otherwise only the advanced
	/// strings (Item2) reach the side panel, and the cell created here gets no text.
	/// </summary>
	public void SetUpBaseShift((string, string) title, (string, string) synergy, (string, string) description, (string, string) small, float extraSize = 0f)
	{
		Debug.Log("Shift SETUP" + title);
		BasicSetup();
		TooltipColumnController tooltipColumnController = UnityEngine.Object.Instantiate(listContainerPrefab, listBase.transform.position, Quaternion.identity, listBase.transform);
		TooltipCell cell = UnityEngine.Object.Instantiate(tooltipPresetBase, tooltipColumnController.transform.position, Quaternion.identity, tooltipColumnController.transform).GetComponent<TooltipCell>();
		SetRectSize(cell);
		if (ClassicTooltips.Enabled)
		{
			cell.SetUpRefText(title, synergy, description, small);
			return;
		}
		SideToolTipManager.Instance.CreateDeityDesc(title.Item2, synergy.Item2, description.Item2, small.Item2);
		SideToolTipManager.Instance.UpdateTitle(SideToolTipManager.ReplaceColors(title.Item2));
	}

	/// <summary>
	/// Every one of the four strings is run through ParseAttributeValue with the given controller
	/// before reaching the cell, which gets the ATRIBUTES side type.
	/// </summary>
	public void SetUpWithAttributes(AttributeController attributeController, string title, string synergy, string description, string small, float extraSize = 0f)
	{
		Debug.Log("Atributes SETUP" + title);
		BasicSetup();
		TooltipColumnController tooltipColumnController = UnityEngine.Object.Instantiate(listContainerPrefab, listBase.transform.position, Quaternion.identity, listBase.transform);
		TooltipCell cell = UnityEngine.Object.Instantiate(tooltipPresetBase, tooltipColumnController.transform.position, Quaternion.identity, tooltipColumnController.transform).GetComponent<TooltipCell>();
		SetRectSize(cell);
		print("WICKEDDEBUG SetUpWithAttributes " + small);
		cell.SetUpCell(TooltipTextFormatting.ParseAttributeValue(title, attributeController), TooltipTextFormatting.ParseAttributeValue(synergy, attributeController), TooltipTextFormatting.ParseAttributeValue(description, attributeController), TooltipTextFormatting.ParseAttributeValue(small, attributeController), SideToolTipManager.SideToolTipType.ATRIBUTES);
	}

	/// <summary>
	/// Builds a throwaway GameObject carrying one TooltipColumnSetup per inner list and one preset
	/// component per key, all on that same object; the caller owns it and must destroy it.
	/// </summary>
	public static TooltipColumnOrder GenerateColumnSetUp(List<List<TooltipTypeKey>> tooltipsFoundation)
	{
		GameObject framework = new GameObject("TooltipFramework");
		TooltipColumnOrder tooltipColumnOrder = framework.AddComponent<TooltipColumnOrder>();
		foreach (List<TooltipTypeKey> columnKeys in tooltipsFoundation)
		{
			TooltipColumnSetup tooltipColumnSetup = framework.AddComponent<TooltipColumnSetup>();
			foreach (TooltipTypeKey typeKey in columnKeys)
			{
				TooltipPreset tooltipPreset = null;
				// Only basic, skill, skillLocked and pet keys produce presets; any other type
				// leaves tooltipPreset null and is dropped, while an empty inner list still adds
				// an empty column.
				switch (typeKey.Type)
				{
				case TooltipType.basic:
				{
					TooltipPresetBasic basicPreset = framework.AddComponent<TooltipPresetBasic>();
					basicPreset.Preset = typeKey.Type;
					basicPreset.TooltipKey = typeKey.TooltipKey;
					tooltipPreset = basicPreset;
					break;
				}
				case TooltipType.skill:
				{
					TooltipPresetSkill skillPreset = framework.AddComponent<TooltipPresetSkill>();
					skillPreset.Preset = typeKey.Type;
					skillPreset.Title = typeKey.TooltipKey;
					tooltipPreset = skillPreset;
					break;
				}
				case TooltipType.skillLocked:
				{
					TooltipPresetSkill lockedSkillPreset = framework.AddComponent<TooltipPresetSkill>();
					lockedSkillPreset.Preset = typeKey.Type;
					lockedSkillPreset.Title = typeKey.TooltipKey;
					tooltipPreset = lockedSkillPreset;
					break;
				}
				case TooltipType.pet:
				{
					TooltipPresetPet petPreset = framework.AddComponent<TooltipPresetPet>();
					petPreset.Preset = typeKey.Type;
					petPreset.PetName = typeKey.TooltipKey;
					tooltipPreset = petPreset;
					break;
				}
				}
				if (tooltipPreset != null)
				{
					tooltipColumnSetup.Presets.Add(tooltipPreset);
				}
			}
			tooltipColumnOrder.List.Add(tooltipColumnSetup);
		}
		return tooltipColumnOrder;
	}

	/// <summary>
	/// For each column, creates a column instance and one cell per visible preset; the attribute
	/// controller is picked as preset override first, then the column's own component, then the
	/// argument.
	/// </summary>
	public void SetUpWithPreset(TooltipColumnOrder _columns, AttributeController attributeController)
	{
		BasicSetup();
		foreach (TooltipColumnSetup column in _columns.List)
		{
			AttributeController columnAttributes = column.GetComponent<AttributeController>() ?? attributeController;
			TooltipColumnController tooltipColumnController = UnityEngine.Object.Instantiate(listContainerPrefab, listBase.transform.position, Quaternion.identity, listBase.transform);
			int presetIndex = 0;
			foreach (TooltipPreset preset in column.Presets)
			{
				print($"{preset.gameObject.name}: {preset.Preset} - {preset.Hidden}");
				// Hidden presets produce no cell but still advance presetIndex.
				if (preset.Hidden)
				{
					presetIndex++;
					continue;
				}
				AttributeController presetAttributes = preset.GetAttOverride() ?? columnAttributes;
				TooltipType tooltipType = preset.Preset;
				// At level 2 a locked skill is shown as an ordinary skill: the switch and prefab
				// below both use the promoted type.
				if (presetAttributes != null && presetAttributes.GetLevel() == 2 && tooltipType == TooltipType.skillLocked)
				{
					tooltipType = TooltipType.skill;
				}
				TooltipCell cell = UnityEngine.Object.Instantiate(GetPresetBasedOnType(tooltipType), tooltipColumnController.transform.position, Quaternion.identity, tooltipColumnController.transform).GetComponent<TooltipCell>();
				SetRectSize(cell);
				cell.Preset = preset;
				if (cell != null)
				{
					tooltipColumnController.AddCell(cell);
					switch (tooltipType)
					{
					case TooltipType.basic:
					{
						// The preset is re-read by index presetIndex, not taken from the loop variable.
						// presetIndex must advance on every path, hidden presets included, so that it
						// stays equal to the loop position.
						TooltipPresetBasic basicPreset = column.Presets[presetIndex] as TooltipPresetBasic;
						// Without an else, a Dreek-context cell is set up as DREEKSKILL and then
						// set up again by one of the calls below.
						if (DreekTooltipContext)
						{
							cell.SetUpCellDreekDesc(TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText($"{basicPreset.TooltipKey}"), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText(basicPreset.TooltipKey + "1"), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText(basicPreset.TooltipKey + "2"), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText(basicPreset.TooltipKey + "3"), presetAttributes), SideToolTipManager.SideToolTipType.DREEKSKILL);
						}
						// After a synergy cell the flag is cleared and the method returns at once,
						// so no later presets or columns are built.
						if (SinergyContext)
						{
							cell.SetUpCell(TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText($"{basicPreset.TooltipKey}"), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText(basicPreset.TooltipKey + "1"), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText(basicPreset.TooltipKey + "2"), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText(basicPreset.TooltipKey + "3"), presetAttributes), SideToolTipManager.SideToolTipType.SYNERGIES);
							SinergyContext = false;
							return;
						}
						cell.SetUpCell(TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText($"{basicPreset.TooltipKey}"), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText(basicPreset.TooltipKey + "1"), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText(basicPreset.TooltipKey + "2"), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText(basicPreset.TooltipKey + "3"), presetAttributes), ShrineContext ? SideToolTipManager.SideToolTipType.SHRINE : SideToolTipManager.SideToolTipType.DEFAULTTYPE);
						ShrineContext = false;
						break;
					}
					case TooltipType.skill:
					{
						// Skill text comes from the keys "skillTitle_", "skillCd_" and
						// "skillDesc_" joined to the preset title; the fourth field is empty.
						TooltipPresetSkill skillPreset = column.Presets[presetIndex] as TooltipPresetSkill;
						print($"{skillPreset.Title}: {skillPreset.Hidden}");
						if (DreekTooltipContext)
						{
							cell.SetUpCellDreekSkill(TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillTitle_" + skillPreset.Title), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillCd_" + skillPreset.Title), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillDesc_" + skillPreset.Title), presetAttributes), "", SideToolTipManager.SideToolTipType.SKILL);
						}
						else
						{
							cell.SetUpCell(TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillTitle_" + skillPreset.Title), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillCd_" + skillPreset.Title), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillDesc_" + skillPreset.Title), presetAttributes), "", SideToolTipManager.SideToolTipType.SKILL);
						}
						break;
					}
					case TooltipType.skillLocked:
					{
						Debug.Log("2");
						// The locked title is a sprite, the "lvl3" translation and the skill title
						// joined with " - "; only cooldown and description pass through
						// ParseAttributeValue.
						TooltipPresetSkill lockedSkillPreset = column.Presets[presetIndex] as TooltipPresetSkill;
						cell.SetUpCell("<sprite=10> " + LeanLocalization.GetTranslationText("lvl3") + " - " + LeanLocalization.GetTranslationText("skillTitle_" + lockedSkillPreset.Title), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillCd_" + lockedSkillPreset.Title), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillDesc_" + lockedSkillPreset.Title), presetAttributes), "", SideToolTipManager.SideToolTipType.SKILL);
						break;
					}
					case TooltipType.pet:
					{
						Debug.Log("3");
						TooltipPresetPet petPreset = column.Presets[presetIndex] as TooltipPresetPet;
						// Locked while UnlocksAtLevel - 1 exceeds the current level: with
						// UnlocksAtLevel 3, level 1 is locked and level 2 is not.
						if (presetAttributes != null && petPreset.UnlocksAtLevel - 1 > presetAttributes.GetLevel())
						{
							cell.GetComponent<ChangeColorLocked>()?.SetLocked();
						}
						cell.SetUpCell(TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillTitle_" + petPreset.PetName), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillCd_" + petPreset.PetName), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillDesc_" + petPreset.PetName), presetAttributes), "", SideToolTipManager.SideToolTipType.SKILL);
						// The pet prefab's cell must be a TooltipCellHero, or these casts yield
						// null and the calls throw.
						if (presetAttributes != null)
						{
							(cell as TooltipCellHero).SetupStatusValues(presetAttributes);
						}
						(cell as TooltipCellHero).SetupStatusInTooltip();
						break;
					}
					}
				}
				presetIndex++;
			}
		}
	}

	/// <summary>
	/// Normalizes the key first, so "Gold Mine" reads "goldmine", "goldmine1", "goldmine2" and
	/// "goldmine3"; literal backslash-n pairs in the translations become real line breaks.
	/// </summary>
	public void SetUpUsingKey(string key)
	{
		key = key.Replace(" ", "").ToLower();
		string title = LeanLocalization.GetTranslationText($"{key}").Replace("\\n", "\n");
		string synergy = LeanLocalization.GetTranslationText(key + "1").Replace("\\n", "\n");
		string description = LeanLocalization.GetTranslationText(key + "2").Replace("\\n", "\n");
		string small = LeanLocalization.GetTranslationText(key + "3").Replace("\\n", "\n");
		SetUp(title, synergy, description, small);
	}

	/// <summary>
	/// Same four lookups as SetUpUsingKey, but the key is used exactly as given.
	/// </summary>
	public void SetUpUsingKeyRaw(string key, float extraSize = 0f)
	{
		string title = LeanLocalization.GetTranslationText($"{key}").Replace("\\n", "\n");
		string synergy = LeanLocalization.GetTranslationText(key + "1").Replace("\\n", "\n");
		string description = LeanLocalization.GetTranslationText(key + "2").Replace("\\n", "\n");
		string small = LeanLocalization.GetTranslationText(key + "3").Replace("\\n", "\n");
		SetUp(title, synergy, description, small, extraSize);
	}

	/// <summary>
	/// Looks up both keys and falls back to the basic text when the advanced translation is empty,
	/// so a missing advanced entry shows the basic one twice.
	/// </summary>
	private (string, string) ShiftKeySetUp(string key, string keyAdvanced)
	{
		var result = (LeanLocalization.GetTranslationText($"{key}").Replace("\\n", "\n"), LeanLocalization.GetTranslationText($"{keyAdvanced}").Replace("\\n", "\n"));
		if (result.Item2 == "")
		{
			result.Item2 = result.Item1;
		}
		return result;
	}

	/// <summary>
	/// Every character '1' in the synergy translation is replaced by the cost, so "Costs 1 gold"
	/// with cost 5 becomes "Costs 5 gold".
	/// </summary>
	public void SetUpRerollCost(string key, int cost)
	{
		key = key.Replace(" ", "").ToLower();
		string title = LeanLocalization.GetTranslationText($"{key}").Replace("\\n", "\n");
		string synergy = LeanLocalization.GetTranslationText(key + "1").Replace("\\n", "\n").Replace("1", cost.ToString());
		string description = LeanLocalization.GetTranslationText(key + "2").Replace("\\n", "\n");
		string small = LeanLocalization.GetTranslationText(key + "3").Replace("\\n", "\n");
		SetUp(title, synergy, description, small);
	}

	/// <summary>
	/// Does nothing without hero data, or when side-panel mode is on and no side manager exists; a
	/// hero carrying a TooltipColumnOrder is delegated to SetHeroWithPreset, otherwise one hero
	/// cell gets the formatted text pairs.
	/// </summary>
	public void SetHeroRework(HeroDataRework heroData, AttributeController _att = null, bool isShop = false)
	{
		if (heroData == null || (!ClassicTooltips.Enabled && SideToolTipManager.Instance == null))
		{
			return;
		}
		ClassicTooltips.Side?.ResetText();
		TooltipColumnOrder columnOrder = heroData?.gameObject.GetComponent<TooltipColumnOrder>();
		if (columnOrder != null)
		{
			SetHeroWithPreset(heroData, columnOrder, _att);
			return;
		}
		BasicSetup();
		var heroTexts = TooltipTextFormatting.SetHeroRework(heroData, isShop);
		TooltipColumnController tooltipColumnController = UnityEngine.Object.Instantiate(listContainerPrefab, listBase.transform.position, Quaternion.identity, listBase.transform);
		TooltipCell cell = UnityEngine.Object.Instantiate(tooltipPresetHero, tooltipColumnController.transform.position, Quaternion.identity, tooltipColumnController.transform).GetComponent<TooltipCell>();
		if (cell != null)
		{
			cell.SetUpRefText(heroTexts[0], heroTexts[1], heroTexts[2], heroTexts[3]);
		}
	}

	/// <summary>
	/// These three fields hold the last SetHeroWithPreset arguments so RefreshHero can rebuild the
	/// same tooltip.
	/// </summary>
	private HeroDataRework refreshHeroData;

	private TooltipColumnOrder refreshColumns;

	private AttributeController refreshAttributes;

	/// <summary>
	/// Before any SetHeroWithPreset call the cache is null, so this activates and clears the panel,
	/// logs "EMPTY LIST" and leaves it empty.
	/// </summary>
	public void RefreshHero()
	{
		SetHeroWithPreset(refreshHeroData, refreshColumns, refreshAttributes);
	}

	/// <summary>
	/// Caches its arguments before building, so later RefreshHero calls repeat exactly this build,
	/// including a null column list.
	/// </summary>
	public void SetHeroWithPreset(HeroDataRework heroData, TooltipColumnOrder _columns, AttributeController _att = null)
	{
		refreshHeroData = heroData;
		refreshColumns = _columns;
		refreshAttributes = _att;
		ClassicTooltips.Side?.ResetText();
		BasicSetup();
		AttributeController heroAttributes = _att ?? heroData?.GetComponent<AttributeController>();
		// Without hero data, heroTexts is four pairs of null strings.
		var heroTexts = (heroData ? TooltipTextFormatting.SetHeroRework(heroData) : new(string, string)[4]);
		// In duel mode "_duel" is passed with every lookup in this method.
		string duelSuffix = ((!DuelProgressManager.IsGameModeDuel) ? "" : "_duel");
		// columnIndex counts columns and starts at -1, so the first column is 0 after the increment at the
		// top of the loop.
		int columnIndex = -1;
		if (_columns == null || _columns.List == null)
		{
			Debug.Log("EMPTY LIST");
			return;
		}
		foreach (TooltipColumnSetup column in _columns.List)
		{
			columnIndex++;
			AttributeController columnAttributes = column.GetComponent<AttributeController>() ?? heroAttributes;
			TooltipColumnController tooltipColumnController = UnityEngine.Object.Instantiate(listContainerPrefab, listBase.transform.position, Quaternion.identity, listBase.transform);
			bool usePetStatus = false;
			int presetIndex = 0;
			foreach (TooltipPreset preset in column.Presets)
			{
				if (preset.Hidden)
				{
					presetIndex++;
					continue;
				}
				AttributeController presetAttributes = preset.GetAttOverride() ?? columnAttributes;
				DuelExtraAttributes duelExtraAttributes = null;
				// In duel mode an uninitialized controller gets its DuelExtraAttributes applied
				// just for this cell; the matching ManualRemove below must run on every path, so
				// no continue or return may sit between them.
				if (DuelProgressManager.IsGameModeDuel)
				{
					if (!presetAttributes.Initialized)
					{
						duelExtraAttributes = presetAttributes.GetComponent<DuelExtraAttributes>();
					}
				}
				if (duelExtraAttributes != null)
				{
					duelExtraAttributes.ManualAdd(presetAttributes);
				}
				TooltipType tooltipType = preset.Preset;
				// Same level-2 promotion of locked skills as in SetUpWithPreset.
				if (presetAttributes.GetLevel() == 2 && tooltipType == TooltipType.skillLocked)
				{
					tooltipType = TooltipType.skill;
				}
				TooltipCell cell = UnityEngine.Object.Instantiate(GetPresetBasedOnType(tooltipType), tooltipColumnController.transform.position, Quaternion.identity, tooltipColumnController.transform).GetComponent<TooltipCell>();
				SetRectSize(cell);
				cell.Preset = preset;
				if (cell != null)
				{
					tooltipColumnController.AddCell(cell);
					switch (tooltipType)
					{
					case TooltipType.hero:
					{
						_ = column.Presets[presetIndex];
						// The hero description is read before heroTexts[0] is overwritten below,
						// because heroTexts[0].Item1 still holds the raw key here. The flavor lookup
						// depends on the same order.
						string heroDescription = ColorManager.Instance.ReplaceColorTags(TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("heroDescNew_" + heroTexts[0].Item1, duelSuffix), presetAttributes));
						heroTexts[3].Item1 = LeanLocalization.GetTranslationText("heroFlavor_" + heroTexts[0].Item1, duelSuffix);
						heroTexts[0].Item2 = LeanLocalization.GetTranslationText("heroName_" + heroTexts[0].Item2, duelSuffix);
						// Item1 is translated last; after this, heroTexts[0] holds display names and
						// no longer keys.
						heroTexts[0].Item1 = LeanLocalization.GetTranslationText("heroName_" + heroTexts[0].Item1, duelSuffix);
						ClassicTooltips.Side?.UpdateTitle(heroTexts[0].Item1);
						// In side-panel mode the cell's title pair is blank because the title goes
						// to the side panel via UpdateTitle; the fourth pair is the shift hint and
						// the flavor text.
						cell.SetUpHeroText(ClassicTooltips.Enabled ? heroTexts[0] : (string.Empty, string.Empty), heroTexts[1], (heroDescription, heroDescription), (LeanLocalization.GetTranslationText("holdShiftForMoreInfo"), heroTexts[3].Item1));
						if (presetAttributes != null)
						{
							(cell as TooltipCellHero).SetupStatusValues(presetAttributes);
						}
						(cell as TooltipCellHero).SetupStatusInTooltip();
						break;
					}
					case TooltipType.skill:
					case TooltipType.skillLocked:
					{
						TooltipPresetSkill skillPreset = column.Presets[presetIndex] as TooltipPresetSkill;
						// Locked skills get the sprite and "lvl3" prefix in front of the parsed
						// title.
						string lockPrefix = ((tooltipType != TooltipType.skillLocked) ? "" : ("<sprite=10> " + LeanLocalization.GetTranslationText("lvl3") + " - "));
						// Cells in the first column use SKILL; every later column (columnIndex 1
						// and up) uses ITEMSKILL.
						cell.SetUpCell(lockPrefix + TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillTitle_" + skillPreset.Title, duelSuffix), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillCd_" + skillPreset.Title, duelSuffix, ""), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillDesc_" + skillPreset.Title, duelSuffix), presetAttributes), "", (columnIndex == 0) ? SideToolTipManager.SideToolTipType.SKILL : SideToolTipManager.SideToolTipType.ITEMSKILL);
						break;
					}
					case TooltipType.pet:
					{
						TooltipPresetPet petPreset = column.Presets[presetIndex] as TooltipPresetPet;
						// usePetStatus is set just above its only read, so pet cells always take the
						// SetupStatusInTooltipPets branch.
						usePetStatus = true;
						// Same lock rule as SetUpWithPreset: locked while UnlocksAtLevel - 1
						// exceeds the level.
						if (petPreset.UnlocksAtLevel - 1 > presetAttributes.GetLevel())
						{
							cell.GetComponent<ChangeColorLocked>()?.SetLocked();
						}
						string petName = petPreset.PetName;
						cell.SetUpCell(TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillTitle_" + petName, duelSuffix), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillCd_" + petName, duelSuffix, ""), presetAttributes), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillDesc_" + petName, duelSuffix), presetAttributes), "", SideToolTipManager.SideToolTipType.PETS);
						if (presetAttributes != null)
						{
							(cell as TooltipCellHero).SetupStatusValues(presetAttributes);
						}
						if (!usePetStatus)
						{
							(cell as TooltipCellHero).SetupStatusInTooltip();
						}
						else
						{
							(cell as TooltipCellHero).SetupStatusInTooltipPets();
						}
						break;
					}
					}
				}
				// Undoes the ManualAdd above so the controller leaves this method unchanged.
				if (duelExtraAttributes != null)
				{
					duelExtraAttributes.ManualRemove(presetAttributes);
				}
				presetIndex++;
			}
		}
	}

	/// <summary>
	/// Builds one column: the item cell first, then one cell per skill preset of the item's skill,
	/// then per-attribute cells for basic items or a tutorial cell for consumables.
	/// </summary>
	public void SetUpTooltipItem(ItemData _item, string title, string tagLine, string description, string flavor, AttributeController attManager = null)
	{
		if (_item == null || (!ClassicTooltips.Enabled && !SideToolTipManager.Instance))
		{
			return;
		}
		ClassicTooltips.Side?.ResetText();
		ClassicTooltips.Side?.UpdateTitle(SideToolTipManager.ReplaceColors(title));
		BasicSetup();
		TooltipColumnController tooltipColumnController = UnityEngine.Object.Instantiate(listContainerPrefab, listBase.transform.position, Quaternion.identity, listBase.transform);
		TooltipCell itemCell = UnityEngine.Object.Instantiate(tooltipPresetItem, tooltipColumnController.transform.position, Quaternion.identity, tooltipColumnController.transform).GetComponent<TooltipCell>();
		// The duel override replaces the item after the cell exists but before its stats and
		// skills are read, so those come from the override.
		if (DuelProgressManager.IsGameModeDuel && _item.HasDuelOverride)
		{
			_item = _item.DuelOverride;
		}
		SetRectSize(itemCell);
		// Classic mode puts all four texts in the cell; side-panel mode keeps only the tag line
		// there, the title having gone to UpdateTitle above.
		if (ClassicTooltips.Enabled)
		{
			itemCell.SetUpCell(title, tagLine, description, flavor, SideToolTipManager.SideToolTipType.DEFAULTTYPE);
		}
		else
		{
			itemCell.SetUpCell("", tagLine, "", "", SideToolTipManager.SideToolTipType.DEFAULTTYPE);
		}
		(itemCell as TooltipCellHero).SetupStatusValues(_item);
		(itemCell as TooltipCellHero).SetupStatusInTooltip();
		if (!_item)
		{
			return;
		}
		// Lookup suffix: "_duel" in duel mode, else "_" plus the variant when it is above 0
		// (variant 2 gives "_2"), else empty.
		string variantSuffix = (DuelProgressManager.IsGameModeDuel ? "_duel" : ((_item.Variant > 0) ? ("_" + _item.Variant) : string.Empty));
		List<TooltipCell> extraCells = new List<TooltipCell>();
		if (_item.Skill != null && _item.Skill.TryGetComponent<TooltipColumnSetup>(out var skillColumn))
		{
			// The foreach casts each preset to TooltipPresetSkill, so every preset in that column
			// must be one.
			foreach (TooltipPresetSkill preset in skillColumn.Presets)
			{
				TooltipCell skillCell = UnityEngine.Object.Instantiate(tooltipPresetSkill, tooltipColumnController.transform.position, Quaternion.identity, tooltipColumnController.transform).GetComponent<TooltipCell>();
				skillCell.SetUpCell(TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillTitle_" + preset.Title), attManager), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillCd_" + preset.Title, variantSuffix, ""), attManager), TooltipTextFormatting.ParseAttributeValue(LeanLocalization.GetTranslationText("skillDesc_" + preset.Title, variantSuffix), attManager), "", SideToolTipManager.SideToolTipType.ITEMSKILL);
				extraCells.Add(skillCell);
			}
		}
		if (_item.IsBasic)
		{
			tagLine = LeanLocalization.GetTranslationText("BasicItemTag");
			// One cell per distinct attribute key, so effects on hp, hp and armor give two cells,
			// keyed "AttributeBasicTooltip_hp" and "AttributeBasicTooltip_armor".
			foreach (string attributeKey in _item.itemEffects.Select((ItemAux x) => x.Attribute.Key).Distinct())
			{
				string key = "AttributeBasicTooltip_" + attributeKey;
				TooltipCell attributeCell = UnityEngine.Object.Instantiate(tooltipPresetSkill, tooltipColumnController.transform.position, Quaternion.identity, tooltipColumnController.transform).GetComponent<TooltipCell>();
				var (attributeDescription, attributeDescriptionExt) = ShiftKeySetUp("skillDesc_" + key, "skillDesc_" + key + "_Ext");
				// The shift hint is appended to the basic description only; the extended text
				// stays as translated.
				attributeDescription += LeanLocalization.GetTranslationText("holdShiftForMoreInfoSkill");
				attributeCell.SetUpRefTextBasicItem(TooltipTextFormatting.ParseAttributeValue(ShiftKeySetUp("skillTitle_" + key, "skillTitle_" + key + "_Ext"), attManager), TooltipTextFormatting.ParseAttributeValue(ShiftKeySetUp("skillCd_" + key, "skillCd_" + key + "_Ext"), attManager), TooltipTextFormatting.ParseAttributeValue((attributeDescription, attributeDescriptionExt), attManager), ("", ""));
				extraCells.Add(attributeCell);
			}
		}
		else if (_item.IsConsumable)
		{
			tagLine = LeanLocalization.GetTranslationText("ConsumableItemTag");
			TooltipCell consumableCell = UnityEngine.Object.Instantiate(tooltipPresetSkill, tooltipColumnController.transform.position, Quaternion.identity, tooltipColumnController.transform).GetComponent<TooltipCell>();
			consumableCell.SetUpCell(LeanLocalization.GetTranslationText("ConsumableItemTutorialName"), "", LeanLocalization.GetTranslationText("ConsumableItemTutorial"), "", SideToolTipManager.SideToolTipType.DEFAULTTYPE);
			extraCells.Add(consumableCell);
		}
		// The item cell was widened earlier; the added cells are widened here in one pass.
		foreach (TooltipCell cell in extraCells)
		{
			SetRectSize(cell);
		}
		ClassicTooltips.Side?.CreateSeparationBar();
		ClassicTooltips.Side?.CreateFlavorText(flavor);
	}

	/// <summary>
	/// A locked slot shows a gold "LOCKED SLOT" title and a hint; otherwise a non-null item is
	/// shown with a rarity-colored title, Refine 2 adding " +2", and nothing happens for a null
	/// item.
	/// </summary>
	public void ShowClassicItem(ItemData item, AttributeController attManager = null, bool locked = false)
	{
		if (locked)
		{
			SetUp(new ColoredText("- " + LeanLocalization.GetTranslationText("LOCKED SLOT") + " -", ColorManager.Instance.GetKeyColor("gold")), "", "", LeanLocalization.GetTranslationText("SellHeroesToUnlockSlot"));
		}
		else if (!(item == null))
		{
			string refineSuffix = ((item.Refine > 0) ? (" +" + item.Refine) : "");
			SetUpTooltipItem(item, "<color=" + ColorManager.Instance.GetKeyHex(item.Rarity) + ">" + LeanLocalization.GetTranslationText("itemTitle_" + item.Name) + refineSuffix + "</color>", "", item.DescriptionText, LeanLocalization.GetTranslationText("itemDesc_" + item.Name), attManager);
		}
	}

	/// <summary>
	/// Destroys the previous framework object so only one exists at a time, then builds a
	/// one-column order and shows it.
	/// </summary>
	public void ShowClassicPreset(List<TooltipTypeKey> column, AttributeController attributeController)
	{
		if (classicFramework != null)
		{
			UnityEngine.Object.Destroy(classicFramework);
		}
		List<List<TooltipTypeKey>> columns = new List<List<TooltipTypeKey>>();
		columns.Add(column);
		TooltipColumnOrder tooltipColumnOrder = GenerateColumnSetUp(columns);
		classicFramework = tooltipColumnOrder.gameObject;
		SetUpWithPreset(tooltipColumnOrder, attributeController);
	}

	/// <summary>
	/// Column of the basic text for textKey plus a skill keyed textKey with "Skill" for a bless or
	/// "SkillNegative" otherwise, so "foo" gives "fooSkill" or "fooSkillNegative".
	/// </summary>
	public void ShowClassicDreekBless(string textKey, bool isBless, AttributeController attributeController)
	{
		List<TooltipTypeKey> column = new List<TooltipTypeKey>();
		column.Add(new TooltipTypeKey(TooltipType.basic, textKey));
		column.Add(new TooltipTypeKey(TooltipType.skill, isBless ? (textKey + "Skill") : (textKey + "SkillNegative")));
		ShowClassicPreset(column, attributeController);
	}

	/// <summary>
	/// Column of the basic text for textKey followed by one skill cell per key, in list order.
	/// </summary>
	public void ShowClassicMythicGod(string textKey, List<string> skillsKeys, AttributeController attributeController)
	{
		List<TooltipTypeKey> column = new List<TooltipTypeKey>
		{
			new TooltipTypeKey(TooltipType.basic, textKey)
		};
		skillsKeys.ForEach(delegate(string key)
		{
			column.Add(new TooltipTypeKey(TooltipType.skill, key));
		});
		ShowClassicPreset(column, attributeController);
	}

	/// <summary>
	/// basic and any type not listed fall back to the base prefab.
	/// </summary>
	private GameObject GetPresetBasedOnType(TooltipType _preset)
	{
		return _preset switch
		{
			TooltipType.hero => tooltipPresetHero, 
			TooltipType.skill => tooltipPresetSkill, 
			TooltipType.skillLocked => tooltipPresetSkillLocked, 
			TooltipType.item => tooltipPresetItem, 
			TooltipType.buff => tooltipPresetBuff, 
			TooltipType.pet => tooltipPresetPet, 
			_ => tooltipPresetBase, 
		};
	}

	/// <summary>
	/// Builds one hero-prefab cell from the formatted synergy pairs and returns the second title
	/// string, the one also sent to the side panel.
	/// </summary>
	public string SetUpSynergy(SynergyData synergy, int amount)
	{
		BasicSetup();
		var synergyTexts = TooltipTextFormatting.SetUpSynergy(synergy, amount);
		TooltipColumnController tooltipColumnController = UnityEngine.Object.Instantiate(listContainerPrefab, listBase.transform.position, Quaternion.identity, listBase.transform);
		TooltipCell cell = UnityEngine.Object.Instantiate(tooltipPresetHero, tooltipColumnController.transform.position, Quaternion.identity, tooltipColumnController.transform).GetComponent<TooltipCell>();
		ClassicTooltips.Side?.UpdateTitle(SideToolTipManager.ReplaceColors(synergyTexts[0].Item2));
		if (cell != null)
		{
			cell.SetUpRefTextSinergy(synergyTexts[0], synergyTexts[1], synergyTexts[2], synergyTexts[3]);
		}
		return synergyTexts[0].Item2;
	}

	/// <summary>
	/// Title reads count, "x", then the colored synergy name, e.g. "3x" followed by the name.
	/// </summary>
	public void SetUpToken(TokenDisplay token)
	{
		SetUp($"{token.Count}x{new ColoredText(token.Synergy.GetTranslatedName(), token.Synergy.Color)}", "", "", LeanLocalization.GetTranslationText("dragTokenToHeroToLevel"));
	}

	public void SetUpTokenRework(SynergyData data, int count)
	{
		SetUp($"{count}x{new ColoredText(data.GetTranslatedName(), data.Color)}", "", "", LeanLocalization.GetTranslationText("dragTokenToHeroToLevel"));
	}

	/// <summary>
	/// Adds a second column with a token cell only when tokens is above 0; SetUpSynergy has already
	/// cleared and activated the panel, so this column lands after the synergy one.
	/// </summary>
	public void ShowClassicSynergyToken(SynergyData synergy, int amount, int tokens)
	{
		SetUpSynergy(synergy, amount);
		if (tokens <= 0)
		{
			return;
		}
		TooltipColumnController tooltipColumnController = UnityEngine.Object.Instantiate(listContainerPrefab, listBase.transform.position, Quaternion.identity, listBase.transform);
		TooltipCell cell = UnityEngine.Object.Instantiate(tooltipPresetBase, tooltipColumnController.transform.position, Quaternion.identity, tooltipColumnController.transform).GetComponent<TooltipCell>();
		SetRectSize(cell);
		if (cell != null)
		{
			cell.SetUpCell($"{tokens}x{new ColoredText(synergy.GetTranslatedName(), synergy.Color)}", "", "", LeanLocalization.GetTranslationText("dragTokenToHeroToLevel"), SideToolTipManager.SideToolTipType.DONTSHOW);
		}
	}

	/// <summary>
	/// Maps a stat code to an inline sprite tag; matching is exact and case-sensitive, and an
	/// unknown code gives an empty string.
	/// </summary>
	public string GetStatIcon(string _stat)
	{
		return _stat switch
		{
			"ad" => "<sprite=0>", 
			"ap" => "<sprite=25>", 
			"cdr" => "<sprite=1>", 
			"fixedcdr" => "<sprite=2>", 
			"hp" => "<sprite=4>", 
			"armor" => "<sprite=5>", 
			"mSpeed" => "<sprite=12>", 
			"short" => "<sprite=6>", 
			"medium" => "<sprite=7>", 
			"long" => "<sprite=8>", 
			"melee" => "<sprite=13>", 
			"cold" => "<sprite=14>", 
			"coldActive" => "<sprite=15>", 
			"mSlow" => "<sprite=16>", 
			"block" => "<sprite=17>", 
			"bleed" => "<sprite=18>", 
			"pocketCleric" => "<sprite=19>", 
			"barkskin" => "<sprite=20>", 
			"root" => "<sprite=21>", 
			"haste" => "<sprite=1>", 
			"hasteSlow" => "<sprite=23>", 
			"stun" => "<sprite=11>", 
			"burn" => "<sprite=9>", 
			"gold" => "<sprite=24>", 
			_ => "", 
		};
	}

	/// <summary>
	/// Maps a stat code to its localized "StatName_" text; unknown codes give an empty string.
	/// </summary>
	public string GetStatName(string _stat)
	{
		return _stat switch
		{
			"dmg" => LeanLocalization.GetTranslationText("StatName_damage"), 
			"cdr" => LeanLocalization.GetTranslationText("StatName_haste"), 
			"heal" => LeanLocalization.GetTranslationText("StatName_heal"), 
			"hp" => LeanLocalization.GetTranslationText("StatName_health"), 
			"armor" => LeanLocalization.GetTranslationText("StatName_armor"), 
			"mSpeed" => LeanLocalization.GetTranslationText("StatName_speed"), 
			"ad" => LeanLocalization.GetTranslationText("StatName_str"), 
			"ap" => LeanLocalization.GetTranslationText("StatName_int"), 
			_ => "", 
		};
	}

	/// <summary>
	/// Framework object built by the last ShowClassicPreset; it outlives End and is destroyed only
	/// by the next ShowClassicPreset call.
	/// </summary>
	private GameObject classicFramework;
}
