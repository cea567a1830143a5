/*
 * On start, spawns the event overlay sprite under the foreground only when InteractionNodeData
 * exists, overlays are active and the XmasEvent modifier is on.
 */
using UnityEngine;

public class EventOverlay : MonoBehaviour
{
	[SerializeField] public SpriteRenderer foreground;

	void Start()
	{
		if (InteractionNodeData.Instance && (InteractionNodeData.Instance.eventOverlaysActive && DifficultyManager.GetModifierStatus(DifficultyModifierOptions.XmasEvent)))
		{
			Instantiate(InteractionNodeData.Instance.eventOverlaySprite, foreground.transform);
		}
	}
}
