/*
 * Plays a bounce-scale "quiver" on a transform each time the linked skill activates.
 */
using DG.Tweening;
using UnityEngine;

public class QuiverOnSkillActivation : MonoBehaviour
{
    [SerializeField]
    private float quiverPower = 1.75f;

    [SerializeField]
    private Transform quiverTransform;

    [SerializeField]
    private BaseSkill skill;

    private Vector3 scale;

    private void Start()
    {
        // The resting scale is captured once, so each quiver settles back to the same size.
        scale = quiverTransform.localScale;
    }

    private void OnDestroy()
    {
        quiverTransform.DOKill();
    }

    private void OnEnable()
    {
        skill.OnSkillActivated += QuiverAnimation;
    }

    private void OnDisable()
    {
        skill.OnSkillActivated -= QuiverAnimation;
    }

    private void QuiverAnimation()
    {
        // Killing the running tween stops quivers from stacking. For example, with a resting scale
        // of 1 and a power of 1.75, each activation jumps to 1.75 and bounces back to 1 over 0.3s.
        quiverTransform.DOKill();
        quiverTransform.DOScale(scale, 0.3f).From(scale * quiverPower, true).SetEase(Ease.OutBounce);
    }
}
