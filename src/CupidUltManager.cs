using UnityEngine;

/// <summary>
/// Scene holder of the kiss effect that paired lovers play.
/// </summary>
public class CupidUltManager : MonoBehaviour
{
    public static CupidUltManager Instance;

    [SerializeField] private EffectBase kissFx;

    public EffectBase KissFx => kissFx;

    private void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
