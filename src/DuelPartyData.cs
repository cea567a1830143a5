/*
 * Holds the hero cards and stat modifiers for both sides of a duel, persisted across scene loads
 * as a single instance. Cards come from the player's party, from server JSON, or from an
 * opponent's stored party. Each hero list keeps four slots, with null for an empty position. The
 * enemy stat list is a stack of penalty entries chosen by game turn and by difficulty or win
 * streak. DuelSpawner reads these lists by team and slot index to spawn heroes, and appends item
 * stats to the party stat lists.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class DuelHeroCard {
    public string ID;
    public int Level;
    public int XP;
    public int Skin;
    public List<string> Items = new List<string>();
    public JObject Meta = new JObject();

    public DuelHeroCard () { }

    /// <summary>
    /// Reads a server hero entry. "id", "level", "xp" and "items" are required, while "meta" and
    /// "skin" keep their defaults when absent. An empty token leaves every field at its default.
    /// </summary>
    public DuelHeroCard (JToken data) {
        if (data.IsNullOrEmpty()) return;

        ID = (string) data["id"];
        Level = (int) data["level"];
        XP = (int) data["xp"];
        Items = data["items"].ToObject<List<string>>();

        if (data["meta"] != null)
            Meta = (JObject) data["meta"];
        if (data["skin"] != null)
            Skin = (int) data["skin"];
    }

    /// <summary>
    /// Snapshots a live hero: XP comes from its Tokens, and only non-null items are kept, by ID. A
    /// null hero leaves the card empty.
    /// </summary>
    public DuelHeroCard (HeroDataRework heroDataRework) {
        if (heroDataRework == null) return;

        ID = heroDataRework.ID;
        Level = heroDataRework.Level;
        XP = heroDataRework.Tokens;
        Skin = SkinManager.GetHeroEquippedSkinIndex(heroDataRework.ID);

        Items = new List<string>();
        foreach (var item in heroDataRework.GetItems()) {
            if (!item) continue;
            Items.Add(item.ID);
        }

        // Biomancer mutation attributes are copied into Meta as "bioMut" and "bioRegion", which
        // DuelSpawner reads back onto the spawned hero.
        if (heroDataRework.ID == "biomancer") {
            var ctrl = heroDataRework.GetComponent<AttributeController>();
            var bioMut = (int) ctrl.GetAttribute("KrasisMutation").Value;
            var bioZone = (int) ctrl.GetAttribute("KrasisMutationZone").Value;
            Meta.Add("bioMut", bioMut);
            Meta.Add("bioRegion", bioZone);
        }
    }

    /// <summary>
    /// Writes the same keys the JToken constructor reads, so a serialized card can be loaded back
    /// through it.
    /// </summary>
    public JObject Serialize () {
        var obj = new JObject();
        obj.Add("id", ID);
        obj.Add("level", Level);
        obj.Add("xp", XP);
        obj.Add("items", new JArray(Items));
        obj.Add("meta", Meta);
        obj.Add("skin", Skin);
        return obj;
    }
}

public class DuelPartyCard {
    public DuelHeroCard Front;
    public DuelHeroCard Left;
    public DuelHeroCard Right;
    public DuelHeroCard Back;
    public JObject Meta = new JObject();

    /// <summary>
    /// Returns Front, Left, Back, Right, the slot order also used for server keys in
    /// LoadEnemyParty. Empty positions stay as null entries, so the list is always four long.
    /// </summary>
    public List<DuelHeroCard> GetOrderedHeroList() {
        var list = new List<DuelHeroCard>();
        list.Add(Front);
        list.Add(Left);
        list.Add(Back);
        list.Add(Right);
        return list;
    }

    public override string ToString() {
        var obj = new JObject();
        if (Front != null) obj.Add("Front", Front.ID);
        if (Left != null) obj.Add("Left", Left.ID);
        if (Right != null) obj.Add("Right", Right.ID);
        if (Back != null) obj.Add("Back", Back.ID);
        // Marks an all-empty party so the output is never a bare empty object.
        if (obj.Count == 0) obj.Add("THIS IS EMPTY", true);
        return obj.ToString();
    }
}

/// <summary>
/// Stores the party as a five-item value tuple in Front, Left, Right, Back, Meta order. ReadJson
/// unpacks the tuple by that same position, so both methods must keep the order in step.
/// </summary>
public class DuelPartyCardConverter : JsonConverter<DuelPartyCard> {
    public override void WriteJson(JsonWriter writer, DuelPartyCard value, JsonSerializer serializer) {
        serializer.Serialize(writer, (value.Front, value.Left, value.Right, value.Back, value.Meta));
    }
        
    public override DuelPartyCard ReadJson (JsonReader reader, Type objectType, DuelPartyCard existingValue, bool hasExistingValue, JsonSerializer serializer) {
        var tuple = serializer.Deserialize<(DuelHeroCard, DuelHeroCard, DuelHeroCard, DuelHeroCard, JObject)>(reader);
        return new DuelPartyCard {
            Front = tuple.Item1,
            Left = tuple.Item2,
            Right = tuple.Item3,
            Back = tuple.Item4,
            Meta = tuple.Item5
        };
    }
}

public class DuelPartyData : MonoBehaviour {
    public List<DuelHeroCard> PlayerHeroes = new List<DuelHeroCard> {
        null,
        null,
        null,
        null
    };

    public List<DuelHeroCard> EnemyHeroes = new List<DuelHeroCard> {
        null,
        null,
        null,
        null
    };

    public List<AttKeyValue> PlayerPartyStats = new List<AttKeyValue>();
    public List<AttKeyValue> EnemyPartyStats = new List<AttKeyValue>();
    public PlayerCard EnemyCard;

    public Action OnEnemyLoad;

    public static DuelPartyData Instance;

    /// <summary>
    /// A second instance is destroyed, so the first one created stays the shared Instance for the
    /// rest of the session.
    /// </summary>
    private void Awake () {
        if (Instance) {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void ClearEnemyParty () {
        EnemyPartyStats.Clear();
        EnemyHeroes = new List<DuelHeroCard>() {
            null,
            null,
            null,
            null
        };
    }
    
    public void LoadEnemyParty (JObject serverData, int difficulty) {
        LoadEnemyParty((JToken) serverData, difficulty);
    }
    
    /// <summary>
    /// Rebuilds the enemy side from server data. An empty payload leaves four null slots and
    /// returns before OnEnemyLoad fires.
    /// </summary>
    public void LoadEnemyParty (JToken serverData, int difficulty) {
        EnemyHeroes.Clear();
        EnemyPartyStats.Clear();
        
        if (serverData.IsNullOrEmpty()) {
            EnemyHeroes = new List<DuelHeroCard>() {
                null,
                null,
                null,
                null
            };
            return;
        }
        
        // Each missing or empty key becomes a null slot, so positions stay aligned even for
        // partial parties.
        new List<JToken> {
            serverData["front"],
            serverData["left"],
            serverData["back"],
            serverData["right"]
        }.ForEach(hero => EnemyHeroes.Add(hero.IsNullOrEmpty() ? null : new DuelHeroCard(hero)));

        // Entries are appended, never merged, so the same key can appear several times. For
        // example, turn 5 at difficulty 1 gets armor -1 from this block plus armor -2 from the
        // switch.
        var turnThreeOrLess = DuelProgressManager.CurrentTurn < 6;
        var isLastTurn = DuelProgressManager.CurrentTurn > 9;
        
        if (turnThreeOrLess) {
            EnemyPartyStats.Add(new AttKeyValue("armor", new AttributeValue(-1)));
            EnemyPartyStats.Add(new AttKeyValue("cdr", new AttributeValue(0, -20)));
            EnemyPartyStats.Add(new AttKeyValue("dmg", new AttributeValue(0, -20)));
        }

        // Case 1 shares the default block, so any difficulty other than 2 or 3 gets the full set
        // of reductions. Difficulty 2 drops ap/ad only on turns above 9. Difficulty 3 adds nothing
        // on those turns.
        switch (difficulty) {
            case 1:
            default: {
                EnemyPartyStats.Add(new AttKeyValue("armor", new AttributeValue(-2)));
                EnemyPartyStats.Add(new AttKeyValue("cdr", new AttributeValue(0, -35)));
                EnemyPartyStats.Add(new AttKeyValue("dmg", new AttributeValue(0, -20)));
                EnemyPartyStats.Add(new AttKeyValue("ap", new AttributeValue(0, -30)));
                EnemyPartyStats.Add(new AttKeyValue("ad", new AttributeValue(0, -30)));
                break;
            }
            case 2: {
                EnemyPartyStats.Add(new AttKeyValue("armor", new AttributeValue(-1)));
                EnemyPartyStats.Add(new AttKeyValue("cdr", new AttributeValue(0, -20)));
                EnemyPartyStats.Add(new AttKeyValue("dmg", new AttributeValue(0, -10)));

                if (isLastTurn) break;

                EnemyPartyStats.Add(new AttKeyValue("ap", new AttributeValue(0, -30)));
                EnemyPartyStats.Add(new AttKeyValue("ad", new AttributeValue(0, -30)));
                break;
            }
            case 3: {
                if (isLastTurn) break;

                EnemyPartyStats.Add(new AttKeyValue("armor", new AttributeValue(-1)));
                EnemyPartyStats.Add(new AttKeyValue("cdr", new AttributeValue(0, -20)));
                EnemyPartyStats.Add(new AttKeyValue("dmg", new AttributeValue(0, -10)));
                break;
            }
        }
        
        OnEnemyLoad?.Invoke();
    }

    /// <summary>
    /// Same tiers as LoadEnemyParty, keyed by win streak instead of difficulty: streak 3–4 matches
    /// difficulty 2, above 4 matches difficulty 3, and anything else, including 0–2, gets the
    /// heaviest set. It leaves EnemyHeroes untouched and does not fire OnEnemyLoad.
    /// </summary>
    public void LoadAttributes() {
        EnemyPartyStats.Clear();
        var turnThreeOrLess = DuelProgressManager.CurrentTurn < 6;
        var isLastTurn = DuelProgressManager.CurrentTurn > 9;
        
        if (turnThreeOrLess) {
            EnemyPartyStats.Add(new AttKeyValue("armor", new AttributeValue(-1)));
            EnemyPartyStats.Add(new AttKeyValue("cdr", new AttributeValue(0, -20)));
            EnemyPartyStats.Add(new AttKeyValue("dmg", new AttributeValue(0, -20)));
        }

        switch (DuelRankManager.CurrentStreak) {
            case 3:
            case 4: {
                EnemyPartyStats.Add(new AttKeyValue("armor", new AttributeValue(-1)));
                EnemyPartyStats.Add(new AttKeyValue("cdr", new AttributeValue(0, -20)));
                EnemyPartyStats.Add(new AttKeyValue("dmg", new AttributeValue(0, -10)));

                if (isLastTurn) break;

                EnemyPartyStats.Add(new AttKeyValue("ap", new AttributeValue(0, -30)));
                EnemyPartyStats.Add(new AttKeyValue("ad", new AttributeValue(0, -30)));
                break;
            }
            case > 4: {
                if (isLastTurn) break;

                EnemyPartyStats.Add(new AttKeyValue("armor", new AttributeValue(-1)));
                EnemyPartyStats.Add(new AttKeyValue("cdr", new AttributeValue(0, -20)));
                EnemyPartyStats.Add(new AttKeyValue("dmg", new AttributeValue(0, -10)));
                break;
            }
            default:
            {
                EnemyPartyStats.Add(new AttKeyValue("armor", new AttributeValue(-2)));
                EnemyPartyStats.Add(new AttKeyValue("cdr", new AttributeValue(0, -35)));
                EnemyPartyStats.Add(new AttKeyValue("dmg", new AttributeValue(0, -20)));
                EnemyPartyStats.Add(new AttKeyValue("ap", new AttributeValue(0, -30)));
                EnemyPartyStats.Add(new AttKeyValue("ad", new AttributeValue(0, -30)));
                break;
            }
        }
    }
    
    /// <summary>
    /// Copies the party's ordered list, so later changes to EnemyHeroes do not touch the card.
    /// </summary>
    public void LoadEnemyParty (DuelPartyCard duelPartyCard) {
        LoadAttributes();
        EnemyHeroes = new List<DuelHeroCard>(duelPartyCard.GetOrderedHeroList());
    }

    /// <summary>
    /// Picks a random recorded run of the next opponent. A run with no turns clears the current
    /// opponent and leaves four empty slots.
    /// </summary>
    public void LoadOpponent () {
        LoadAttributes();
        EnemyCard = DuelDatabase.GetNextOpponent();
        var turn = EnemyCard.Runs.Random();
        if (turn.Turns.IsEmpty()) {
            Debug.LogError("NO TURNS ON DUELS: " + turn.PartyID);
            DuelDatabase.SetCurrentOpponent("", null);
            EnemyHeroes = new List<DuelHeroCard> {
                null,
                null,
                null,
                null
            };
            return;
        }
        
        // Turns are 1-based, so turn 1 reads the run's first stored party.
        var party = turn.Turns.SafeIndex(DuelProgressManager.CurrentTurn - 1);

        DuelDatabase.SetCurrentOpponent(EnemyCard.PlayerID, party);
        
        EnemyHeroes = new List<DuelHeroCard>(party.GetOrderedHeroList());
    }

    public void ClearEnemyData () {
        EnemyCard = null;
        DuelDatabase.SetCurrentOpponent("", null);
    }

    /// <summary>
    /// Mirrors the party's hero slots one to one, keeping empty slots as null, and clears player
    /// stats so item stats can be re-added when heroes spawn.
    /// </summary>
    public void PreparePlayerCards () {
        PlayerHeroes.Clear();
        PlayerPartyStats.Clear();
        foreach (var hero in PartyData.Instance.HeroesRework)
            PlayerHeroes.Add(hero ? new DuelHeroCard(hero) : null);
    }
}
