/*
 * Describes a duel player: ID, name, icon and border indices, platform and a list of runs. The
 * server constructor reads camelCase keys with direct casts. The JSON converter reads the same
 * keys with defaults and accepts either a list of runs or a single flat run. Writing through the
 * converter gives camelCase fields with the platform as a number. ToObject instead builds
 * PascalCase keys with every value as a string, including the platform's enum name.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[JsonConverter(typeof(PlayerCardConverter))]
public class PlayerCard
{
    public string PlayerID = "";
    public string PlayerName = "";
    public int PlayerIcon = 0;
    public int PlayerBorder = 0;
    public ConnectionType PlayerPlatform = ConnectionType.Undefined;
    public List<RunCard> Runs = new();

    public PlayerCard() { }
    /// <summary>
    /// A missing numeric key makes its int cast throw, so the server data must carry every field.
    /// </summary>
    public PlayerCard(JObject serverData)
    {
        PlayerID = (string)serverData[$"playerID"];
        PlayerIcon = (int)serverData[$"playerIcon"];
        PlayerBorder = (int)serverData[$"playerBorder"];
        PlayerName = (string)serverData[$"playerName"];
        PlayerPlatform = (ConnectionType)(int)serverData[$"playerPlatform"];
    }

    public JObject ToObject()
    {
        JObject player = new();

        player.Add("PlayerID", PlayerID.ToString());
        player.Add("PlayerIcon", PlayerIcon.ToString());
        player.Add("PlayerBorder", PlayerBorder.ToString());
        player.Add("PlayerName", PlayerName.ToString());
        player.Add("PlayerPlatform", PlayerPlatform.ToString());

        return player;
    }

    /// <summary>
    /// Only the runs are combined; this card's identity fields stay as they are and duplicate runs
    /// are kept.
    /// </summary>
    public void Merge(PlayerCard incomingData)
    {
        Runs.AddRange(incomingData.Runs);
    }
}

public class PlayerCardConverter : JsonConverter<PlayerCard>
{
    public override void WriteJson(JsonWriter writer, PlayerCard value, JsonSerializer serializer)
    {
        // Runs are written with the same serializer, so each RunCard goes through its own
        // converter.
        serializer.Serialize(writer, new { playerID = value.PlayerID, playerName = value.PlayerName, playerIcon = value.PlayerIcon, playerBorder = value.PlayerBorder, playerPlatform = (int)value.PlayerPlatform, runs = value.Runs });
    }

    public override PlayerCard ReadJson(JsonReader reader, System.Type objectType, PlayerCard existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        JObject runCardJson = JObject.Load(reader);

        PlayerCard playerCard = new()
        {
            PlayerID = runCardJson.GetValueOrDefault("playerID", ""),
            PlayerName = runCardJson.GetValueOrDefault("playerName", "Unnamed"),
            PlayerIcon = runCardJson.GetValueOrDefault("playerIcon", 0),
            PlayerPlatform = runCardJson.GetValueOrDefault("playerPlatform", ConnectionType.Undefined),
            PlayerBorder = runCardJson.GetValueOrDefault("playerBorder", 0),
        };

        // A top-level turns key takes priority: one RunCard is built from partyID and turns, and
        // any runs key is then ignored.
        if (runCardJson.TryGetValue("turns", out JToken turnsToken))
        {
            playerCard.Runs.Add(new JObject { ["partyID"] = runCardJson.GetValueOrDefault("partyID", ""), ["turns"] = turnsToken }.ToObject<RunCard>(serializer));
        }
        else if (runCardJson.TryGetValue("runs", out JToken runsToken))
        {
            foreach (JToken token in runsToken)
                playerCard.Runs.Add(token.ToObject<RunCard>(serializer));
        }

        return playerCard;
    }
}
