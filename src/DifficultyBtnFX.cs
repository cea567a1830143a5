using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Pulsing highlight for a button; only one of these buttons animates at a time.
/// </summary>
public class DifficultyBtnFX : MonoBehaviour
{
    [Header("Referências")]
    public RectTransform Target;
    public GameObject MetalShine;

    [Header("Configuração da Animação")]
    float scaleMax = 1.06f;   // Escala máxima
    float scaleSpeed = 0.05f; // Velocidade da mudança de escala

    Vector3 originalScale;

    private bool isAnimating = false;
    private float timeOffset = 0;   // Para dessincronizar botões agrupados
    public bool StartOn = false;

    /// <summary>
    /// Shared by all instances so selecting one can stop the others.
    /// </summary>
    static List<DifficultyBtnFX> AllBtn = new();

    void Start()
    {
        if (Target == null)
            Target = GetComponent<RectTransform>();


        MetalShine.SetActive(false);

        AllBtn.Add(this);

        GetComponent<Button>().onClick.AddListener(SetAnimation);

        if (StartOn)
            isAnimating = true;
    }

    private void OnDestroy()
    {
        AllBtn.Remove(this);
    }

    void Update()
    {
        // Selecting by controller or keyboard starts the pulse the same way a click does.
        if (EventSystem.current.currentSelectedGameObject == gameObject && !isAnimating)
        {
            SetAnimation();
        }

        if (isAnimating)
        {
            // Worked example: with base scale 1, scale swings between 1 and 1.06, one leg taking
            // 1.2 s at speed 0.05.
            Target.localScale = originalScale;

            MetalShine.SetActive(true);

            // Calcula valor entre min-max usando PingPong com offset de tempo
            float newScale = Mathf.PingPong((Time.time - timeOffset) * scaleSpeed, scaleMax - originalScale.x) + originalScale.x;

            // Aplica a escala
            Target.localScale = new Vector3(newScale, newScale, 1f);
        }
        else
        {
            MetalShine.SetActive(false);
        }
    }
    public void SetAnimation()
    {
        // Stops every other button first, keeping a single active pulse.
        foreach (var item in AllBtn)
        {
            if (item)
                item.isAnimating = false;
        }
        // Resets to 1 before reading the base, so a click mid-pulse does not save an enlarged
        // scale as the base.
        transform.localScale = new Vector3(1f, 1f, 1f); // reseta a escala do botão antes de multiplicar, evita chances de ficar muito maior
        originalScale = Target.localScale; // Recalcula a escala original
        isAnimating = true;
        timeOffset = Time.time; // Marca o começo da animação para dessincronizar
        Target.localScale = originalScale; // Reseta a escala uma única vez

    }
}
