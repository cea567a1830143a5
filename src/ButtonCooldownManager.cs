/*
 * Gives a group of buttons a shared cooldown: clicking any one of them makes all of them
 * non-interactable for cooldownDuration seconds. The isCooldown flag stops cooldowns from
 * overlapping. OnDisable restores the buttons when disabling cuts the coroutine short.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ButtonCooldownManager : MonoBehaviour
{
    public Button[] buttons;
    public float cooldownDuration = 0.5f;

    private bool isCooldown = false;

    private void Start()
    {
        foreach (Button button in buttons)
        {
            button.onClick.AddListener(() => OnButtonClicked(button));
        }
    }

    private void OnButtonClicked(Button clickedButton)
    {
        if (isCooldown) return;

        // StartCoroutine cannot run on an inactive object, so a click while the object is inactive
        // starts no cooldown.
        if (gameObject.activeSelf)
        {
            StartCoroutine(ApplyCooldown());
        }
    }

    private void OnDisable()
    {
        // Disabling stops the running cooldown coroutine, so restore the buttons here.
        if (!isCooldown) return;

        foreach (Button btn in buttons)
        {
            btn.interactable = true;
        }

        isCooldown = false;
    }

    private IEnumerator ApplyCooldown()
    {
        isCooldown = true;

        foreach (Button btn in buttons)
        {
            btn.interactable = false;
        }

        yield return new WaitForSeconds(cooldownDuration);

        foreach (Button btn in buttons)
        {
            btn.interactable = true;
        }

        isCooldown = false;
    }
}
