using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pulses the button while its centre sits in the middle band of the screen, as in a scrolling
/// carousel.
/// </summary>
public class GameModeBtnFX : MonoBehaviour
{
    [Header("Referências")]
    public RectTransform Target;
    public GameObject MetalShine;

    [Header("Configuração da Animação")]
    float scaleMax = 1.06f;   // Escala máxima
    float scaleSpeed = 0.05f; // Velocidade da mudança de escala

    [Header("Detecção de Posição Central")]
    [Range(0f, 1f)]
    float centralThreshold = 0.3f; // Área central em % da tela

    Vector3 originalScale;
    private bool isAnimating = false;

    void Start()
    {
        if (Target == null)
            Target = GetComponent<RectTransform>();

        // The base scale is read once here and restored whenever the button leaves the centre.
        originalScale = Target.localScale;
        MetalShine.SetActive(false);
    }

    void Update()
    {
        // Calcula a posição relativa na tela (0-1)
        float viewportX = Camera.main.WorldToViewportPoint(Target.position).x;

        // Verifica se está na área central
        bool shouldAnimate = viewportX > 0.5f - centralThreshold && viewportX < 0.5f + centralThreshold;

        // Ativa/desativa animação quando entra/sai do centro
        if (shouldAnimate && !isAnimating)
        {
            isAnimating = true;
            MetalShine.SetActive(true);
        }
        else if (!shouldAnimate && isAnimating)
        {
            isAnimating = false;
            Target.localScale = originalScale;
            MetalShine.SetActive(false);
        }

        if (isAnimating)
        {
            // Calcula valor entre min-max usando PingPong
            float newScale = Mathf.PingPong(Time.time * scaleSpeed, scaleMax - originalScale.x) + originalScale.x;

            // Aplica a escala
            Target.localScale = new Vector3(newScale, newScale, 1f);
        }
    }
}
