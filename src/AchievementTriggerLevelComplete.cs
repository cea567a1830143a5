using System;

/// <summary>
/// Moves its achievement each time a level ends won or lost as Victory says; with a BossZone set, completes it
/// instead when the boss of that zone falls.
/// </summary>
[Serializable]
public class AchievementTriggerLevelComplete : AchievementTriggerBase
{
    public bool Victory = true;
    public ZoneData BossZone;

    public override void Subscribe(AchievementData achievement)
    {
        base.Subscribe(achievement);
        AchievementManager.OnLevelComplete += LevelComplete;
        AchievementManager.OnBossDefeated += BossDefeated;
    }

    private void LevelComplete(bool victory)
    {
        if (!BossZone && victory == Victory)
        {
            Achievement.AddProgress();
        }
    }

    private void BossDefeated()
    {
        if (BossZone && ZonesManager.Instance.CurrentZone == BossZone)
        {
            Achievement.SetComplete();
        }
    }
}
