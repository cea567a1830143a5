/*
 * Keeps a single static Instance; any later copy destroys its whole GameObject, and the kept one
 * is detached to the scene root.
 */
using UnityEngine;

public class ScavangeController : MonoBehaviour
{
    public static ScavangeController Instance;

    private void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        transform.SetParent(null);
    }
}
