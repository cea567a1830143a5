/// <summary>
/// Leaderboard periods, where Current is 0 and Weekly is 1.
/// </summary>
public enum LeaderboardType
{
    Current,//0
    Weekly//1
}
