/*
 * Bobs the object between its starting local Y and that plus floatAmount in an endless DOTween
 * yoyo loop. Play and Pause resume or halt it, and Stop kills it and restores the starting height.
 */
using DG.Tweening;
using UnityEngine;

namespace BRAVETOR.Tweens
{
	public class TweenFloaty : MonoBehaviour
	{
		[SerializeField] private Ease ease;
		[SerializeField] private float duration = 0.2f;
		[SerializeField] private float floatAmount = 0.25f;

		private float startingPosition;

		private void Start()
		{
			startingPosition = transform.localPosition.y;
			Activate();
		}

		public void Activate()
		{
			// Killing first keeps repeated Activate calls from stacking tweens.
			transform.DOKill();
			transform.DOLocalMoveY(startingPosition + floatAmount, duration).SetEase(ease).SetLoops(-1, LoopType.Yoyo);
		}

		public void Play()
		{
			transform.DOPlay();
		}

		public void Pause()
		{
			transform.DOPause();
		}

		public void Stop()
		{
			transform.DOKill();
			var nextPosition = transform.localPosition;
			nextPosition.y = startingPosition;
			transform.localPosition = nextPosition;
		}

		private void OnDestroy()
		{
			transform.DOKill();
		}
	}

}
