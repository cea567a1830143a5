// Stand-in for DOTween's ShortcutExtensions (DG.Tweening): the DO* shortcuts the game calls on transforms, rect transforms, renderers, UI graphics, canvas groups and audio sources.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration) => DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            ToVector3(target, endValue, duration, () => target.localScale, v => target.localScale = v);

        /// <summary>
        /// DOTween's DOMove also takes an optional snapping flag that rounds values to whole
        /// numbers; the shortcuts in this stub have none, so values are never rounded.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            ToVector3(target, endValue, duration, () => target.position, v => target.position = v);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            ToFloat(target, endValue, duration, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z));

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            ToFloat(target, endValue, duration, () => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z));

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            ToFloat(target, endValue, duration, () => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z));

        // Fast: each angle takes the shortest way round.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new Tweener(target, Values(endValue), duration, () => Values(target.localRotation.eulerAngles),
                a => target.localRotation = Quaternion.Euler(new Vector3(a[0], a[1], a[2])), isAngle: true);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            new Tweener(target, new[] { endValue.x, endValue.y }, duration, () => new[] { target.anchoredPosition.x, target.anchoredPosition.y },
                a => target.anchoredPosition = new Vector2(a[0], a[1]));

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            ToFloat(target, endValue, duration, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y));

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            ToFloat(target, endValue, duration, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y));

        public static Tweener DOPivotX(this RectTransform target, float endValue, float duration) =>
            ToFloat(target, endValue, duration, () => target.pivot.x, x => target.pivot = new Vector2(x, target.pivot.y));

        public static Tweener DOPivotY(this RectTransform target, float endValue, float duration) =>
            ToFloat(target, endValue, duration, () => target.pivot.y, y => target.pivot = new Vector2(target.pivot.x, y));

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            ToFloat(target, endValue, duration, () => target.color.a, a => target.color = WithAlpha(target.color, a));

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            ToFloat(target, endValue, duration, () => target.color.a, a => target.color = WithAlpha(target.color, a));

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            ToFloat(target, endValue, duration, () => target.alpha, a => target.alpha = a);

        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            ToFloat(target, endValue, duration, () => target.volume, v => target.volume = v);

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            ToColor(target, endValue, duration, () => target.color, c => target.color = c);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            ToColor(target, endValue, duration, () => target.color, c => target.color = c);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            ToFloat(target, endValue, duration, () => target.fillAmount, f => target.fillAmount = f);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static int DOPlay(this Component target) => TweenManager.ForTarget(target, t => t.isPlaying = true);

        public static int DOPause(this Component target) => TweenManager.ForTarget(target, t => t.isPlaying = false);

        private static Tweener ToFloat(object target, float endValue, float duration, Func<float> getter, Action<float> setter) =>
            new Tweener(target, new[] { endValue }, duration, () => new[] { getter() }, a => setter(a[0]));

        private static Tweener ToVector3(object target, Vector3 endValue, float duration, Func<Vector3> getter, Action<Vector3> setter) =>
            new Tweener(target, Values(endValue), duration, () => Values(getter()), a => setter(new Vector3(a[0], a[1], a[2])));

        private static Tweener ToColor(object target, Color endValue, float duration, Func<Color> getter, Action<Color> setter) =>
            new Tweener(target, Values(endValue), duration, () => Values(getter()), a => setter(new Color(a[0], a[1], a[2], a[3])), isColor: true);

        private static float[] Values(Vector3 v) => new[] { v.x, v.y, v.z };

        private static float[] Values(Color c) => new[] { c.r, c.g, c.b, c.a };

        private static Color WithAlpha(Color c, float a) => new Color(c.r, c.g, c.b, a);
    }
}
