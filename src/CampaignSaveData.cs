/*
 * A serializable container for campaign saves: shop state, the zone list, and achievement progress
 * counts keyed by string.
 */
using System.Collections.Generic;

[System.Serializable]
public class CampaignSaveData
{
    public ShopSaveData ShopSaveData = new ShopSaveData();
    public List<Zone> Zones = new List<Zone>();
    public Dictionary<string, int> AchievementProgress = new Dictionary<string, int>();
}
