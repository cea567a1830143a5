using System;
using UnityEngine;

/// <summary>
/// The Sun's day cycle, shared by every unit. A cycle of cycleDuration seconds has four equal
/// phases: 0 sun, 1 dusk, 2 moon, 3 dawn. OnSkinChange passes the skin of a Sun unit as it spawns.
/// </summary>
public class SunClockManager : MonoBehaviour
{
    public static SunClockManager Instance;

    [SerializeField] private float cycleDuration = 20f;

    public Action<int> OnSunTimeChange;
    public Action<SkinData> OnSkinChange;

    private float timer;
    private int sunTime;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void OnEnable()
    {
        Health.GlobalSpawn += OnUnitSpawn;
    }

    private void OnDisable()
    {
        Health.GlobalSpawn -= OnUnitSpawn;
    }

    private void Update()
    {
        timer += Time.deltaTime;

        var phase = Mathf.Min(3, Mathf.FloorToInt(GetCycleProgress() * 4f));
        if (phase == sunTime)
        {
            return;
        }

        sunTime = phase;
        OnSunTimeChange?.Invoke(sunTime);
    }

    public int GetSunTime()
    {
        return sunTime;
    }

    /// <summary>
    /// How far the current cycle has run, from 0 to 1.
    /// </summary>
    public float GetCycleProgress()
    {
        return Mathf.Repeat(timer, cycleDuration) / cycleDuration;
    }

    private void OnUnitSpawn(EntityController entity)
    {
        if (!entity || !entity.gameObject.GetComponentPlugged<SunClockSpriteChanger>())
        {
            return;
        }

        var skinController = entity.gameObject.GetComponentPlugged<SkinController>();
        var skinData = skinController ? skinController.GetSkinData() : null;
        if (skinData)
        {
            OnSkinChange?.Invoke(skinData);
        }
    }
}
