/*
 * Draws a unit's health as a filled image split by divider lines, one segment for each hpPerBar
 * points, with at most 30 segments. It refreshes on each health change and rebuilds the dividers
 * only when the maximum differs from the cached value. After each change it shows the bar, and
 * fades it out after a delay only if health is full.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    [SerializeField] CanvasGroup barGroup;
    [SerializeField] float fadeDelay;
    [SerializeField] Image hpBar;
    [SerializeField] RectTransform hpBarBody;
    [SerializeField] GameObject hpLine;

    List<GameObject> barLines = new List<GameObject>();
    Coroutine fadeCoroutineRef;
    Health health;
    GraphicsContainer graphicsContainer;
    /// <summary>
    /// -1 never matches a real maximum, so the first call always builds the lines.
    /// </summary>
    float lastMaxHp = -1;
    int hpPerBar = 10;
    void Awake()
    {
        health = GetComponent<Health>();
        graphicsContainer = GetComponent<GraphicsContainer>();
        SetHPBarColor(graphicsContainer.MainColor);
        graphicsContainer.OnNewMainColor += SetHPBarColor;
        CreateHealthBarLines();
    }
    void OnEnable()
    {
        health.OnChangedEvent += UpdateHpBar;
    }
    void OnDisable()
    {
        health.OnChangedEvent -= UpdateHpBar;
    }

    void SetHPBarColor(Color newColor)
    {
        newColor.a = 1;
        hpBar.color = newColor;
    }

    public void UpdateHpBar(float a)
    {
        hpBar.fillAmount = health.GetPercentage();
        // Restarting the coroutine resets the fade delay on every change.
        if (fadeCoroutineRef != null) StopCoroutine(fadeCoroutineRef);
        fadeCoroutineRef = StartCoroutine(StartFade(fadeDelay));
        CreateHealthBarLines();
    }

    private void CreateHealthBarLines()
    {
        if (!hpBarBody || !transform) { return; }
        float maxHealth = health.GetMax();
        // Skips the rebuild when the maximum has not changed since the last build.
        if (lastMaxHp == maxHealth) { return; };

        lastMaxHp = maxHealth;
        foreach (GameObject g in barLines)
        {
            if (g)
                Destroy(g);
        }
        barLines.Clear();
        float barWidth = hpBarBody.rect.width;
        int lines = Mathf.Min(Mathf.RoundToInt(maxHealth / hpPerBar), 30);
        float pxDist = barWidth / lines;

        Vector3 pos = (Vector3)(hpBar.gameObject.GetComponent<RectTransform>().anchoredPosition);
        for (int i = 1; i < lines; i++)
        {
            Vector3 startPosition = new Vector3(
                                        hpBarBody.anchoredPosition.x + pxDist * i - barWidth / 2,
                                        -transform.position.y,
                                        transform.position.z
                                    );
            GameObject newLine = Instantiate(hpLine, startPosition,
                                             Quaternion.identity, hpBar.gameObject.transform);
            newLine.SetActive(true);

            RectTransform rectTransform = newLine.GetComponent<RectTransform>();
            pos.x = hpBarBody.anchoredPosition.x + pxDist * i - barWidth / 2;
            pos.y = .01f;
            rectTransform.anchoredPosition = (Vector2)pos;

            barLines.Add(newLine);
        }
    }

    IEnumerator StartFade(float delay)
    {
        // Stops any running fade so the bar shows fully again before the wait.
        barGroup.DOKill();
        barGroup.alpha = 1;
        yield return new WaitForSeconds(delay);
        if (health.GetPercentage() == 1)
        {
            barGroup.DOFade(0, .2f);
        }
    }

    void OnDestroy()
    {
        barGroup.DOKill();
    }

    public void ChangeBarLines(int newValue)
    {
        // Clearing the cache forces a rebuild with the new spacing even if the maximum is
        // unchanged.
        lastMaxHp = -1;
        hpPerBar = newValue;
        CreateHealthBarLines();
    }
}
