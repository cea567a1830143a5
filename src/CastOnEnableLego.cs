/*
 * Tries to cast the linked skill every time the object is enabled and discards the returned
 * cooldown.
 */
using UnityEngine;

public class CastOnEnableLego : MonoBehaviour
{
    [SerializeField]
    private BaseSkill nextSkill;

    private void OnEnable()
    {
        float cooldown;
        this.nextSkill?.TrySkill(out cooldown);
    }
}
