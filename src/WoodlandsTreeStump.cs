/*
 * A stump that shows one more sprite stage per Upgrade and floats an "x of y" progress text. At
 * stagesMax it uses its initial heal skill, enables the follow-up heal object, floats a done text
 * and ignores later calls. Upgrade returns true only for in-between stages, which tells the caller
 * whether more upgrades are wanted.
 */
using FM.FloatingText;
using System.Collections.Generic;
using Lean.Localization;
using UnityEngine;

public class WoodlandsTreeStump : MonoBehaviour
{
    [SerializeField] private BaseSkill healInitial;
    [SerializeField] private GameObject healAfter;
    [SerializeField] private int stagesMax = 6;
    [SerializeField] private List<Sprite> stages = new List<Sprite>();


    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// Starts at 0 and is raised before use, so stages needs at least stagesMax + 1 sprites.
    /// </summary>
    private int index;
    private Vector3 basePos;
    private Vector3 baseScale;
    private bool activated;

    private void Awake()
    {
        spriteRenderer = gameObject.GetComponentPlugged<SpriteRenderer>();
    }

    private void Start()
    {
        basePos = transform.position;
        baseScale = transform.localScale;
    }

    public bool Upgrade()
    {
        // After completion every call returns false without changing anything.
        if (activated) return false;

        index++;
        spriteRenderer.sprite = stages[index];

        if (index >= stagesMax)
        {
            activated = true;
            Activation();
            FMFloatingTextSpawner.Instance.Spawn(new FloatingTextInfo
            {
                Color = Color.green,
                Text = LeanLocalization.GetTranslationText("Woodlander_Sanctuary_Done"),
                Size = 6,
                Speed = 0.5f,
                Position = transform.position + Vector3.up * 0.5f
            });

            // False on the final stage tells the caller to stop scheduling upgrades.
            return false;
        }

        // With index 3 and stagesMax 6, the text reads "3", then the translated phrase, then "6".
        FMFloatingTextSpawner.Instance.Spawn(new FloatingTextInfo
        {
            Color = Color.green,
            Text = $"{index} " + LeanLocalization.GetTranslationText("Woodlander_x_of_y") + $" {stagesMax}",
            Speed = 0.5f,
            Position = transform.position + Vector3.up * 0.5f
        });
        return true;
    }

    private void Activation()
    {
        healInitial.TrySkill(out _);
        healAfter.SetActive(true);
    }
}
