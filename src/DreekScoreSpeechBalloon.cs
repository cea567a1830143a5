using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// A god's speech balloon on the Dreek score panel: shows a line for a few seconds.
/// </summary>
public class DreekScoreSpeechBalloon : MonoBehaviour
{
    [SerializeField] private GameObject balloon;
    [SerializeField] private TMP_Text textBox;
    [SerializeField] private float duration = 4f;

    private Coroutine hideRoutine;

    public void SetUp(string text)
    {
        textBox.text = ColorManager.Instance.ReplaceColorTags(text);
        balloon.SetActive(true);
        if (hideRoutine != null) StopCoroutine(hideRoutine);
        hideRoutine = StartCoroutine(Hide());
    }

    private IEnumerator Hide()
    {
        yield return new WaitForSeconds(duration);
        balloon.SetActive(false);
        hideRoutine = null;
    }
}
