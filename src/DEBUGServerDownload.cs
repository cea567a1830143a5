/*
 * Builds a list holding one RunCard with one DuelPartyCard, serializes it into a storedRuns array
 * with camel-case names and invariant culture, and prints the resulting JSON to show the shape run
 * data takes in that form.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

public class DEBUGServerDownload : MonoBehaviour
{
    void Test()
    {
        // data
        List<RunCard> cards = new List<RunCard>();
        RunCard r = new RunCard();
        DuelPartyCard c = new DuelPartyCard();
        r.Turns.Add(c);
        cards.Add(r);

        // serialize
        var serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            Culture = System.Globalization.CultureInfo.InvariantCulture,
            ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
        });
        var settings = new JsonSerializerSettings
        {
            Culture = System.Globalization.CultureInfo.InvariantCulture,
            ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
        };

        var jObj = new JObject();
        // JArray.FromObject uses the camel-case serializer, so property names inside the array
        // come out in lower camel case.
        jObj.Add("storedRuns", JArray.FromObject(cards, serializer));

        // Formatting.None prints the whole object on one line.
        print(JsonConvert.SerializeObject(jObj, Newtonsoft.Json.Formatting.None, settings));
    }
}
