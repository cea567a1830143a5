/*
 * Records one duel run: its party ID, whether it was won, its bracket, the party used on each turn
 * and the enemy faced. The converter writes camelCase JSON with the bracket as its enum name and
 * reads missing fields back as defaults. On reading, the bracket keeps its default value, and
 * enemyParty is replaced only when that key exists.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[JsonConverter(typeof(RunCardConverter))]
public class RunCard
{
    public string PartyID = "";
    public bool Victory = true;
    public DuelRanks Bracket;
    public List<DuelPartyCard> Turns = new();

    public string EnemyID = "";
    public DuelPartyCard EnemyParty = new();
}

public class RunCardConverter : JsonConverter<RunCard>
{
    public override void WriteJson(JsonWriter writer, RunCard value, JsonSerializer serializer)
    {
        // A null enemy party is written as an explicit null.
        JObject runCardJson = new()
        {
            ["partyID"] = value.PartyID,
            ["bracket"] = value.Bracket.ToString(),
            ["turns"] = JArray.FromObject(value.Turns, serializer),
            ["victory"] = value.Victory,
            ["enemyID"] = value.EnemyID,
            ["enemyParty"] = value.EnemyParty is null ? null : JObject.FromObject(value.EnemyParty, serializer),
        };

        runCardJson.WriteTo(writer);
    }

    public override RunCard ReadJson(JsonReader reader, System.Type objectType, RunCard existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        JObject runCardJson = JObject.Load(reader);

        RunCard runCard = new()
        {
            PartyID = runCardJson.GetValueOrDefault("partyID", ""),
            Victory = runCardJson.GetValueOrDefault("victory", true),
            EnemyID = runCardJson.GetValueOrDefault("enemyID", ""),
        };

        // Each turn entry is converted on its own with the same serializer, keeping the stored
        // order.
        if (runCardJson.TryGetValue("turns", out JToken token))
            foreach (JToken jToken in token)
                runCard.Turns.Add(jToken.ToObject<DuelPartyCard>(serializer));

        if (runCardJson.TryGetValue("enemyParty", out JToken EPToken))
            runCard.EnemyParty = EPToken.ToObject<DuelPartyCard>(serializer);

        return runCard;
    }

}
