/*
 * Plain data for one leaderboard row, plus a parser for the int details array that Steam stores
 * with each entry. The parser turns the ints into ASCII text made of "@"-separated "key=value"
 * pairs and fills in overrides and win counts from the keys it knows.
 */
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System;
using UnityEngine;

public class LeaderboardCellInfo
{
    public string SteamID;
    public long Points;
    public int Rank;
    public string OverrideNick = "";
    public Texture OverrideIcon;
    public int ActiveWins;
    public int PassiveWins;
}

public class LeaderboardCellDetailInfo
{
    public Texture OverrideIcon;
    public string OverrideNick = "";
    public long OverrideScore;
    public int ActiveWins;
    public int PassiveWins;

    /// <summary>
    /// Only the first m_cDetails ints are read. Each int is written as hex and its byte pairs are
    /// reversed so the lowest byte comes first; 0x0A0B0C0D yields the bytes 0D, 0C, 0B, 0A.
    /// </summary>
    public LeaderboardCellDetailInfo(int m_cDetails, int[] detailsArray)
    {
        List<byte> byteArr = new List<byte>();
        for (int i = 0; i < m_cDetails; i++)
        {
            string hex = detailsArray[i].ToString("X");
            string reverseHex = "";
            for (int j = 0; j < hex.Length; j += 2)
            {
                reverseHex = hex.Substring(j, 2) + reverseHex;
            }
            for (int j = 0; j < reverseHex.Length; j += 2)
            {
                byteArr.Add(Convert.ToByte(reverseHex.Substring(j, 2), 16));
            }
        }
        string detailString = Encoding.ASCII.GetString(byteArr.ToArray());
        string[] entries = detailString.Split('@');
        // Unknown keys are ignored. "nick" and "icon" ignore their value and use the "king" hero's
        // name and icon. "realScore" and "score" both set OverrideScore, so whichever comes later
        // in the text wins.
        foreach (string entry in entries)
        {
            string[] split = entry.Split('=');
            switch (split[0])
            {
                case "nick":
                    OverrideNick = HeroDataManager.Instance.GetHeroByID("king").Name;
                    break;
                case "icon":
                    OverrideIcon = HeroDataManager.Instance.GetHeroByID("king").Icon;
                    break;
                case "realScore":
                    OverrideScore = split[1].ParseDeafultLong(0);
                    break;
                case "score":
                    OverrideScore = split[1].ParseDeafultLong(0);
                    break;
                case "aWins":
                    ActiveWins = split[1].ParseDeafult(0);
                    break;
                case "pWins":
                    PassiveWins = split[1].ParseDeafult(0);
                    break;
            }
        }
    }
}
