using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Places the object at its start position plus offset, then tweens it back to the start after the
/// delay.
/// </summary>
public class MoveToPosition : MonoBehaviour
{
    [Header("Animation Settings")]
    public float duration = 2f;
    public float delay = 2f;

    [Header("Ease Settings")]
    public Ease easingType = Ease.InOutQuad;

    public Vector2 offset = new Vector2(0, 0);

    private Vector3 initialPosition;
    private RectTransform rectTransform; // Usado se for UI

    void Awake()
    {
        // Every UI object has a RectTransform, so this branch uses anchored coordinates instead of
        // world coordinates.
        if (GetComponent<RectTransform>())
        {
            // Se o objeto alvo é um objeto de UI (ex.: Image, Text, etc.).
            rectTransform = GetComponent<RectTransform>();
            if (rectTransform != null)
                initialPosition = rectTransform.anchoredPosition;
            else
                Debug.LogWarning("useRectTransform está habilitado, mas o componente não é um RectTransform!");
        }
        else
        {
            // Caso contrário, é um objeto no mundo 2D.
            initialPosition = transform.position;
        }
    }

    IEnumerator Start()
    {
        // Garantir que os ponteiros DOTween estão limpos.
        transform.DOKill();

        // Cálculo da posição de destino.
        Vector3 targetPosition = initialPosition + (Vector3)offset;

        // Configurar a posição inicial do objeto
        if (rectTransform != null)
        {
            // Movendo em objetos no UI.
            rectTransform.anchoredPosition = targetPosition;
        }
        else
        {
            // Movendo em objetos no jogo.
            transform.position = targetPosition;
        }

        // Waits one frame so the moved position is shown before the return tween begins.
        yield return new WaitForEndOfFrame();

        // Animação de retorno imediato.
        AnimateReturn();
    }

    /// <summary>
    /// Stops any running tween so it does not act on a destroyed transform.
    /// </summary>
    void OnDestroy()
    {
        transform.DOKill();
    }

    /// <summary>
    /// Controla a Animação de mudança de posição
    /// </summary>
    public void AnimateReturn()
    {
        // Detecção automática do tipo de objeto:
        if (rectTransform != null)
        {
            // Se for UI  usa DOAnchorPos.
            rectTransform.DOAnchorPos(initialPosition, duration)
                .SetEase(easingType)
                .SetDelay(delay)
                .OnComplete(() =>
                {
                    transform.DOKill();
                });
        }
        else
        {
            // Se for objeto no mundo 2D usa DOMove.
            transform.DOMove(initialPosition, duration)
                .SetEase(easingType)
                .SetDelay(delay)
                .OnComplete(() =>
                {
                    transform.DOKill();
                });
        }
    }
}
