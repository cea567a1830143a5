/*
 * Defines an empty OnEnable, so enabling this component runs no code.
 */
using UnityEngine;

public class DisableIfMobile : MonoBehaviour
{
    private void OnEnable() {
    }
}
