/*
 * Drives a single global drag preview that follows the pointer while a hero, item or token is
 * dragged. Awake registers the instance and calls End, so the preview starts hidden. A SetUp
 * overload then turns on the object and the matching image, Update keeps it under the pointer each
 * frame, and End clears everything again. Only the item overload sets DraggedItem, which
 * IsDraggingItem reads.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class DraggerContainer : MonoBehaviour
{
	[SerializeField] private float offset = 0.13f;

	[SerializeField] private Image heroImage;
	[SerializeField] private GameObject heroFrame;

	[SerializeField] private Image itemImage;
	[SerializeField] private ShopItemCellBorder itemFrame;

	[SerializeField] private Image tokenImage;

	private Camera cam;

	private Vector2 lastScreenPos;

	//Data
	public static DraggerContainer Instance;
	public ItemData DraggedItem { get; private set; }

	#region Init
	void Awake()
	{
		this.cam = Camera.main;
		// Starts at screen centre, so the first FollowMouse has a position even when no pointer
		// device reports one.
		this.lastScreenPos = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);

		DraggerContainer.Instance = this;
		this.End();
	}
	#endregion

	void Update() 
	{
		this.FollowMouse();

		HideIfJoystick();
	}

	private void HideIfJoystick()
	{
		// With no mouse activity and no pressed touches, the preview is moved far off-screen to
		// hide it for gamepad play. It stays active, so IsDragging still reports true.
		if (InputManager.IsMouseActive || ActiveTouchCount() > 0) return;

		gameObject.transform.localPosition = new Vector3(1000, 1000);
	}

	/// <summary>
	/// Shows heroImage directly; the HeroDataRework overload also turns on heroFrame.
	/// </summary>
	public void SetUp(Heroes.Hero hero)
	{
		this.gameObject.SetActive(true);

		this.heroImage.sprite = hero.Sprite;
		
		this.heroImage.gameObject.SetActive(true);

		this.FollowMouse();
	}

	/// <summary>
	/// Dispatches on the runtime type; anything other than HeroDataRework or ItemData is ignored.
	/// </summary>
	public void SetUpContex(object dataObject)
	{
		if(dataObject is HeroDataRework heroData)
			SetUp(heroData);
		else if(dataObject is ItemData itemData)
			SetUp(itemData);
	}

	public void SetUp(HeroDataRework hero)
	{
		this.gameObject.SetActive(true);

		this.heroImage.sprite = hero.Sprite;

		this.heroFrame.SetActive(true);

		this.heroImage.gameObject.SetActive(true);

		this.FollowMouse();
	}

	public void SetUp(ItemData item)
	{
		this.DraggedItem = item;

		this.gameObject.SetActive(true);

		this.itemImage.sprite = item.Sprite;
		
		this.itemFrame.gameObject.SetActive(true);

		this.itemFrame.SetBorder(item);

        this.FollowMouse();
	}

	public void SetUp(Sprite sprite, Color color)
	{
		this.gameObject.SetActive(true);

		this.tokenImage.sprite = sprite;
		this.tokenImage.color = color;

        this.tokenImage.gameObject.SetActive(true);

        this.FollowMouse();
	}

	public void End()
	{
		DraggedItem = null;

		this.heroImage.color = Color.white;
		this.itemImage.color = Color.white;
		this.tokenImage.color = Color.white;

		this.heroFrame.SetActive(false);

		this.heroImage.gameObject.SetActive(false);
		
		this.itemFrame.gameObject.SetActive(false);
		
		this.tokenImage.gameObject.SetActive(false);

		this.gameObject.SetActive(false);
	}

	void FollowMouse()
	{
		// During multi-touch gestures the preview stays where it is instead of following the
		// primary finger.
		if (ActiveTouchCount() > 1) return;

		if (TryGetPointerPosition(out var screenPos))
			lastScreenPos = screenPos;

		// Using the near clip plane as depth and then forcing z to 0 puts the preview on the 2D
		// plane. The offset shifts it left of and above the pointer.
		var worldPos = cam.ScreenToWorldPoint(new Vector3(lastScreenPos.x, lastScreenPos.y, cam.nearClipPlane));
		transform.position = new Vector3(worldPos.x - offset, worldPos.y + offset, 0f);
	}

	static int ActiveTouchCount()
	{
		var ts = Touchscreen.current;
		if (ts == null) return 0;

		var touches = ts.touches;
		int count = 0;

		for (int i = 0; i < touches.Count; i++)
			if (touches[i].press.isPressed) count++;

		return count;
	}

	static bool TryGetPointerPosition(out Vector2 screenPos)
	{
		var ts = Touchscreen.current;
		// A pressed primary touch takes priority over the mouse. If neither device exists, the
		// caller keeps its last known position.
		if (ts != null && ts.primaryTouch.press.isPressed)
		{
			screenPos = ts.primaryTouch.position.ReadValue();
			return true;
		}

		var mouse = Mouse.current;
		if (mouse != null)
		{
			screenPos = mouse.position.ReadValue();
			return true;
		}

		screenPos = Vector2.zero;
		return false;
	}


	// Getter for whether the gameobject itself is active
	public bool IsDragging()
    {
		return this.gameObject.activeSelf;
	}

	// Getter for whether the gameobject itself is active and an item is being dragged
	public bool IsDraggingItem
	{
        get
        {
			return this.gameObject.activeSelf && this.itemFrame.gameObject.activeSelf && this.DraggedItem;
		}
	}
}
