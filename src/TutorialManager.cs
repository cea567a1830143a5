/*
 * Runs a text-balloon tutorial. StartTutorial lifts each target RectTransform out of its layout
 * into tutorialParent, above a darkening click mask, and leaves a placeholder in the old slot; it
 * then types tutorialLines one at a time. Update turns a click, tap or shop Action press into
 * either finishing the line being typed or advancing to the next one, gated by a short cooldown.
 * After the last line, canUseInputsAfterText releases input through static flags, a null Instance
 * and events, and autoFinish calls EndTutorial. EndTutorial puts the targets back in their
 * placeholders' slots and fades the mask out before destroying the parent object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    [SerializeField] private RectTransform tutorialParent;
    [SerializeField] private RectTransform clickMask;
    [SerializeField] private GameObject handTutorialPrefab;

    [Header("Efeito visual")]
    [Space]
    [SerializeField] private float fadeDuration = 0.5f;
    [SerializeField] private float targetAlpha = 0.9f;

    /// <summary>
    /// Maps each lifted target to its old parent, its placeholder and an optional hand.
    /// AddToTutorial fills it and EndTutorial empties it.
    /// </summary>
    private Dictionary<RectTransform, TutorialData> trackedObjects = new Dictionary<RectTransform, TutorialData>();

    [Space]
    [Header("Objects From Tutorial")]
    public RectTransform DebugObject;
    public List<RectTransform> Targets = new List<RectTransform>();

    [Space]
    [Header("Tutorial Text")]
    [SerializeField] private TextMeshProUGUI balloonText;
    [SerializeField] private Image textBG;
    [SerializeField] private Image hotkeyImage;
    [SerializeField] private GameObject hotkeyRootObject;
    [SerializeField] private Image speakerSprite;
    [SerializeField] private float letterDelay = 0.05f;

    [TextArea]
    public List<string> tutorialLines = new List<string>();
    public Action OnFinish;

    private Coroutine typingCoroutine;
    private Coroutine hotkeyFadeCoroutine;
    /// <summary>
    /// Index into tutorialLines of the line on screen; StartTutorial resets it to 0 and only
    /// NextLineOrEnd increments it.
    /// </summary>
    private int currentLineIndex = 0;
    /// <summary>
    /// True only while TypeLine is revealing letters; Update uses it to choose between finishing
    /// the line and advancing.
    /// </summary>
    private bool isTyping = false;
    private bool showSpeaker = false;

    public bool autoFinish = false;
    public bool canUseInputsAfterText = false;
    private float cooldownToSkip = 0.5f;
    /// <summary>
    /// Starts false, so Update ignores presses until SetSkipTimer's cooldown has elapsed after
    /// StartTutorial.
    /// </summary>
    private bool canSkipCoroutine = false;
    private Coroutine coroutine;
    public static bool IsRunning = false;
    /// <summary>
    /// While true, the Instance getter returns null even in tutorial mode. It is set when input is
    /// released after the last line and cleared in EndTutorial's fade callback.
    /// </summary>
    public static bool canUseInputsWhileTutorial = false;
    public static event Action<bool> OnCursorOptionsVisibilityChanged;
    public static event Action OnFreeMovementGranted;
    public static void RaiseFreeMovementGranted()
    {
        // Reads the backing field rather than Instance, so the hotkey fade still starts after the
        // getter has begun returning null.
        if (instance)
            instance.hotkeyFadeCoroutine = instance.StartCoroutine(instance.FadeHotkeyOut());
        OnFreeMovementGranted?.Invoke();
    }
    private static TutorialManager instance;
    /// <summary>
    /// The getter yields the manager only while the game mode is "Tutorial" and input has not been
    /// released; in every other case it returns null, even when a manager exists. The setter writes
    /// the field unconditionally.
    /// </summary>
    public static TutorialManager Instance
    {
        get
        {
            if (WickedSaveManager.CurrentGameMode == "Tutorial" && !canUseInputsWhileTutorial)
            {
                return instance;
            }
            else
            {
                return null;
            }
        }
        set
        {
            instance = value;
        }
    }

    void Update()
    {
        if (!IsClickOrTap())
            return;

        if (!canSkipCoroutine)
            return;

        // A press during typing shows the whole line at once; a press after typing advances the
        // line or ends the tutorial.
        if (isTyping)
        {
            CompleteCurrentLine();
        }
        else
        {
            NextLineOrEnd();
        }

        // Keeps a single pending cooldown. It only holds back input when canSkipCoroutine was
        // cleared, which happens through SetSkipTimer in CompleteCurrentLine.
        if (coroutine != null)
            StopCoroutine(coroutine);

        coroutine = StartCoroutine(CooldownToSkip());
    }

    void OnDestroy()
    {
        Instance = null;
    }

    IEnumerator CooldownToSkip()
    {
        yield return new WaitForSeconds(cooldownToSkip);

        canSkipCoroutine = true;
    }

    private void SetSkipTimer()
    {
        canSkipCoroutine = false;

        coroutine = StartCoroutine(CooldownToSkip());
    }

    private bool IsClickOrTap()
    {
        // Each device is null-checked because a platform may have no mouse or touchscreen.
        if (Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame) return true;
        if (Touchscreen.current != null && Touchscreen.current.primaryTouch.press.wasPressedThisFrame) return true;
        if (InputManager.PlayerControls.ShopActions.Action.WasPressedThisFrame()) return true;
        return false;
    }

    public void ActivateSpeaker()
    {
        showSpeaker = true;
    }

    public void StartTutorial()
    {
        // Instance is set first so the getter can hand out this manager during the rest of setup
        // and the lines.
        Instance = this;
        SetSkipTimer();
        IsRunning = true;
        // Only DebugObject gets a hand prefab; Targets are lifted without one, and null entries
        // are skipped.
        if (DebugObject)
            AddToTutorial(DebugObject, true);
        foreach (var target in Targets)
        {
            if (target)
                AddToTutorial(target);
        }
        clickMask.gameObject.SetActive(true);
        OnCursorOptionsVisibilityChanged?.Invoke(false);
        if (typingCoroutine != null)
            StopCoroutine(typingCoroutine);
        balloonText.gameObject.SetActive(true);

        // Fades the mask and balloon from invisible up to targetAlpha.
        StartCoroutine(FadeMaskAlpha(0f, targetAlpha, fadeDuration));

        currentLineIndex = 0;
        // Types tutorialLines[0]; an empty list makes this index out of range.
        NextLine();
    }

    public bool HasTextShowing()
    {
        return balloonText != null && balloonText.gameObject.activeInHierarchy && !string.IsNullOrEmpty(balloonText.text);
    }

    private void NextLineOrEnd()
    {
        // With 3 lines, presses at index 0 and 1 advance the line; at index 2 the else branch
        // runs.
        if (currentLineIndex < tutorialLines.Count - 1)
        {
            currentLineIndex++;
            NextLine();
        }
        else
        {
            // If the last line was finished by a press, TypeLine was stopped before its own
            // release block ran, so the release happens here. If TypeLine already released input,
            // the flag check skips this branch.
            if (canUseInputsAfterText && !canUseInputsWhileTutorial)
            {
                Instance = null;
                canUseInputsWhileTutorial = true;
                OnCursorOptionsVisibilityChanged?.Invoke(true);
                hotkeyFadeCoroutine = StartCoroutine(FadeHotkeyOut());
                OnFreeMovementGranted?.Invoke();
            }
            
            // Without autoFinish the balloon stays up, and each later press comes back to this
            // branch.
            if (autoFinish)
                EndTutorial();
        }
    }

    private void NextLine()
    {
        if (typingCoroutine != null)
            StopCoroutine(typingCoroutine);

        // Each new line stops any running hotkey fade and shows the hotkey fully opaque again.
        if (hotkeyRootObject != null)
        {
            if (hotkeyFadeCoroutine != null) StopCoroutine(hotkeyFadeCoroutine);

            var color = hotkeyImage.color;
            color.a = 1.0f;
            hotkeyImage.color = color;
            hotkeyRootObject.SetActive(true);
        }
        
        typingCoroutine = StartCoroutine(TypeLine(tutorialLines[currentLineIndex]));
    }

    private void CompleteCurrentLine()
    {
        // Blocks further presses for cooldownToSkip, so the press that finished the line does not
        // also skip it.
        SetSkipTimer();
        if (typingCoroutine != null)
            StopCoroutine(typingCoroutine);

        // Uses the same key and the same fallback to the raw line as TypeLine.
        balloonText.text = LeanLocalization.GetTranslationText(tutorialLines[currentLineIndex], "", tutorialLines[currentLineIndex]);
        isTyping = false;
    }

    IEnumerator TypeLine(string line)
    {
        if (balloonText == null) yield break;

        // The line is both the localization key and the fallback text.
        string tradutoLine = LeanLocalization.GetTranslationText(line, "", line);

        if (tradutoLine == null) yield break;

        float delay;
        // Caps the whole reveal at 1.5 seconds. With letterDelay 0.05, a 40-character line needs
        // 2.0 s, so delay becomes 1.5/40 = 0.0375; a 20-character line needs 1.0 s and keeps 0.05.
        if (tradutoLine.Count() * letterDelay > 1.5f)
        {
            delay = 1.5f / tradutoLine.Count();
        }
        else
        {
            delay = letterDelay;
        }

        balloonText.text = "";
        isTyping = true;

        foreach (char letter in tradutoLine)
        {
            balloonText.text += letter;
            yield return new WaitForSeconds(delay);
        }

        isTyping = false;

        // Releases input as soon as the last line finishes typing, without waiting for another
        // press.
        if (currentLineIndex == tutorialLines.Count - 1 && canUseInputsAfterText)
        {
            Instance = null;
            canUseInputsWhileTutorial = true;
            OnCursorOptionsVisibilityChanged?.Invoke(true);
            hotkeyFadeCoroutine = StartCoroutine(FadeHotkeyOut());
            OnFreeMovementGranted?.Invoke();
        }
    }

    public void AddToTutorial(RectTransform obj, bool instantiateHand = false)
    {
        // A target already tracked is ignored, so it is never lifted twice.
        if (trackedObjects.ContainsKey(obj)) return;

        // Cria o placeholder invisível
        GameObject placeholder = new GameObject("Placeholder_" + obj.name, typeof(RectTransform));
        RectTransform placeholderRT = placeholder.GetComponent<RectTransform>();

        // Copia o RectTransform do objeto original
        placeholderRT.SetParent(obj.parent);
        // The placeholder copies the target's slot and layout values, so the layout keeps its
        // space and EndTutorial knows where to return the target.
        placeholderRT.SetSiblingIndex(obj.GetSiblingIndex());
        placeholderRT.localPosition = obj.localPosition;
        placeholderRT.localRotation = obj.localRotation;
        placeholderRT.localScale = obj.localScale;
        placeholderRT.sizeDelta = obj.sizeDelta;
        placeholderRT.anchorMin = obj.anchorMin;
        placeholderRT.anchorMax = obj.anchorMax;
        placeholderRT.pivot = obj.pivot;

        // Instancia a prefab da mãozinha, se fornecida
        GameObject handInstance = null;
        if (instantiateHand && handTutorialPrefab != null)
        {
            // The hand is created under the placeholder and sized 100x100, then moved onto the
            // target once the target has been lifted.
            handInstance = Instantiate(handTutorialPrefab, placeholderRT);
            (handInstance.transform as RectTransform).sizeDelta = new Vector2(100f, 100f);
        }

        // Registra o objeto e os dados
        trackedObjects[obj] = new TutorialData
        {
            originalParent = obj.parent as RectTransform,
            placeholder = placeholder,
            handInstance = handInstance
        };

        // Move o objeto original para o tutorialParent
        obj.SetParent(tutorialParent, true);
        // Returns when no hand was created, either because none was requested or because
        // handTutorialPrefab is unset.
        if (handInstance == null) return;
        handInstance.transform.SetParent(obj, true);
        handInstance.transform.localPosition = new Vector3(0, 0, 0);

        // Correção de escala para compensar o scale do tutorialParent
        var tutorialParentScale = handInstance.transform.parent.localScale;
        tutorialParentScale.x = Mathf.Max(tutorialParentScale.x, 0.1f);
        tutorialParentScale.y = Mathf.Max(tutorialParentScale.y, 0.1f);

        handInstance.transform.localScale = new Vector2(handInstance.transform.localScale.x / tutorialParentScale.x, handInstance.transform.localScale.y / tutorialParentScale.y);
    }

    public void EndTutorial()
    {
        if (typingCoroutine != null)
            StopCoroutine(typingCoroutine);

        // Retorna os objetos adicionados para o tutorial
        foreach (var pair in trackedObjects)
        {
            // Targets destroyed during the tutorial compare equal to null and are skipped.
            if (pair.Key == null || pair.Value == null) continue;

            var obj = pair.Key;
            var data = pair.Value;

            obj.SetParent(data.originalParent, true);
            // The placeholder is still in the hierarchy at this point, so its index marks where
            // the target goes back.
            obj.SetSiblingIndex(data.placeholder.transform.GetSiblingIndex());

            if (data.handInstance != null)
                Destroy(data.handInstance);

            Destroy(data.placeholder);
        }

        trackedObjects.Clear();

        // Cleared right away, before the fade-out starts.
        IsRunning = false;
        // Desliga a máscara
        StartCoroutine(FadeMaskAlpha(targetAlpha, 0f, fadeDuration, () =>
        {
            clickMask.gameObject.SetActive(false);
            OnFinish?.Invoke();
            OnFinish = null;
            // Unity defers Destroy to the end of the frame, so the lines below still run.
            Destroy(transform.parent.gameObject);
            balloonText.gameObject.SetActive(false);
            
            if (balloonText != null)
                balloonText.text = "";

            Instance = null;
            canUseInputsWhileTutorial = false;
            OnCursorOptionsVisibilityChanged?.Invoke(true);
        }));
    }

    IEnumerator FadeHotkeyOut()
    {
        // Unlike NextLine, this only checks hotkeyRootObject and then uses hotkeyImage directly.
        if (hotkeyRootObject == null) yield break;

        float elapsed = 0f;
        Color color = hotkeyImage.color;
        float startAlpha = color.a;

        // Fades from the current alpha to 0 over fadeDuration and then deactivates the root.
        // NextLine stops the fade when a new line starts.
        while (elapsed < fadeDuration)
        {
            elapsed += Time.deltaTime;
            color.a = Mathf.Lerp(startAlpha, 0f, elapsed / fadeDuration);
            hotkeyImage.color = color;
            yield return null;
        }

        color.a = 0f;
        hotkeyImage.color = color;
        
        hotkeyRootObject.SetActive(false);
    }

    /// <summary>
    /// Fades the mask, text background, balloon text and speaker together from one shared alpha.
    /// The hotkey alpha is divided by targetAlpha, so it reaches 1 while the mask reaches
    /// targetAlpha: with targetAlpha 0.9, a mask alpha of 0.45 gives the hotkey 0.5.
    /// </summary>
    IEnumerator FadeMaskAlpha(float from, float to, float duration, Action onComplete = null)
    {
        var img = clickMask.GetComponent<Image>();
        if (img == null) yield break;

        // Cores iniciais
        Color maskColor = img.color;
        Color textBGColor = textBG.color;
        Color hotkeyColor = hotkeyImage.color;
        Color balloonTextColor = balloonText.color;
        Color speakerColor = speakerSprite.color;

        float elapsed = 0f;

        while (elapsed < duration)
        {
            // t is taken before elapsed grows, so the first frame shows exactly from.
            float t = elapsed / duration;
            float alpha = Mathf.Lerp(from, to, t);

            // Aplica alpha em todos os elementos
            maskColor.a = alpha;
            img.color = maskColor;
            textBG.color = new Color(textBGColor.r, textBGColor.g, textBGColor.b, alpha);
            hotkeyImage.color = new Color(hotkeyColor.r, hotkeyColor.g, hotkeyColor.b, alpha / targetAlpha);
            balloonText.color = new Color(balloonTextColor.r, balloonTextColor.g, balloonTextColor.b, alpha);
            // The speaker stays invisible unless ActivateSpeaker was called before the fade.
            speakerSprite.color = new Color(speakerColor.r, speakerColor.g, speakerColor.b, showSpeaker ? alpha : 0f);

            elapsed += Time.deltaTime;
            yield return null;
        }

        // Garante valor final
        maskColor.a = to;
        img.color = maskColor;
        textBG.color = new Color(textBGColor.r, textBGColor.g, textBGColor.b, to);
        hotkeyImage.color = new Color(hotkeyColor.r, hotkeyColor.g, hotkeyColor.b, to > 0f ? 1f : 0f);
        balloonText.color = new Color(balloonTextColor.r, balloonTextColor.g, balloonTextColor.b, to / targetAlpha);
        speakerSprite.color = new Color(speakerColor.r, speakerColor.g, speakerColor.b, showSpeaker ? to > 0f ? 1f : 0f : 0f);

        onComplete?.Invoke();
    }

    /// <summary>
    /// Holds what EndTutorial needs to put a lifted target back and clean up its placeholder and
    /// hand.
    /// </summary>
    private class TutorialData
    {
        public RectTransform originalParent;
        public GameObject placeholder;
        public GameObject handInstance;
    }
}
