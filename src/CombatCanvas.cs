/*
 * Publishes its pivot transform as a static for effects that spawn UI under it. Each frame it
 * forwards the escape key to the pause menu. On Start it replaces any mobile controls spawned
 * earlier with a new instance.
 */
using UnityEngine;

public class CombatCanvas : MonoBehaviour
{
    [SerializeField] private Transform pivotRef;
    public static Transform Pivot;
    public GameObject VirtualMobileJoysticksPrefab;
    public static GameObject VirtualMobileButtons;

    private void Awake()
    {
        Pivot = pivotRef;
    }

    private void Update()
    {
        if (InputManager.EscapePressed())
        {
            PauseBattle();
        }
    }

    public void PauseBattle()
    {
        PauseMenu.Instance.Pause();
    }

    void Start() {
        if (!VirtualMobileJoysticksPrefab) {
            Debug.LogError("MISSING REF");
            return;
        }

        // Unity's null check treats a destroyed object as null, so only a copy that is still alive
        // from an earlier canvas gets destroyed here.
        if (VirtualMobileButtons != null) {
            Destroy(VirtualMobileButtons);
        }
        VirtualMobileButtons = Instantiate(VirtualMobileJoysticksPrefab);
    }
}
