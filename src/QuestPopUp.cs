/*
 * Shows one completed quest as a banner that slides in, holds, and slides back out, and can be
 * dismissed with a click. RunPopUp is an iterator that finishes only after the banner is hidden,
 * so a caller can yield on it.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class QuestPopUp : MonoBehaviour, IPointerClickHandler
{
	[SerializeField] private TMP_Text questText;

	/// <summary>
	/// True while a popup run is in progress; cleared by the tween's final callback or by a click.
	/// </summary>
	private bool endRun = false;

	private RectTransform rectTransform;
	private Sequence sequence;

	private void Awake()
	{
		rectTransform = (RectTransform) transform;
		gameObject.SetActive(false);
	}
	
	public IEnumerator RunPopUp(QuestData questData)
	{
		endRun = true;
		
		questText.text = questData.ToString();
		
		rectTransform.pivot = new Vector2(0f, 0.5f);
		gameObject.SetActive(true);
		sequence = DOTween.Sequence();
		// Moving the pivot from x 0 to 1 shifts the rect across its position: half a second in,
		// two seconds held, then half a second back.
		sequence.Append(rectTransform.DOPivotX(1, 0.5f));
		sequence.AppendInterval(2);
		sequence.Append(rectTransform.DOPivotX(0, 0.5f));
		sequence.AppendCallback(() => endRun = false);
		
		while (endRun)
			yield return null;

		gameObject.SetActive(false);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		endRun = false;
		// Killing without completing skips the final callback, but endRun is already cleared
		// above, so the waiting loop still ends on the next frame.
		sequence.Kill(false);
	}
}
