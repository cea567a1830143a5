/*
 * Holds the current global event in a scene-persistent singleton and saves it as global data under
 * a fixed key. On first load, it compares the saved event with the configured one. It sets
 * DifficultyManager.HasNewEvent when they differ or when nothing is saved. After every load, it
 * may unlock a king skin for Halloween or Xmas, and it saves everything again when an unlock is
 * reported.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

public class EventSetter : MonoBehaviour, IWickedSaveable
{
    public static EventSetter Instance { get; private set; }

    public EventOptions Event;

    public void Awake()
    {
        // A later instance destroys its whole game object, so only the first one survives scene
        // loads and serves as Instance.
        if (Instance && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            Instance = this;
        }
        DontDestroyOnLoad(this.gameObject);
    }

    private void OnEnable()
    {
        WickedSaveManager.OnLoadEnd += AfterLoad;
    }

    private void OnDisable()
    {
        WickedSaveManager.OnLoadEnd -= AfterLoad;
    }

    private void AfterLoad()
    {
        bool unluckyFlag = false;
        if (Instance.Event == EventOptions.Halloween && SkinManager.UnlockSkin("king", 3))
            unluckyFlag = true;
        if (Instance.Event == EventOptions.Xmas && SkinManager.UnlockSkin("king", 1))
            unluckyFlag = true;
        
        if (unluckyFlag)
            WickedSaveManager.Instance.SaveAll();
    }

    public string GetKey()
    {
        return "EventSetter";
    }

    public void LegacyLoad()
    {
    }

    public void SlotLoad()
    {
    }

    public void FirstLoad()
    {
        var dataGlobal = WickedSaveManager.GetGlobalData(GetKey());
        bool newEventFlag = false;
        if (dataGlobal.TryGetValue("Event", out JToken value))
        {
            // The event is stored as an int, so it is cast back to the enum before it is compared
            // with the configured value.
            if ((EventOptions)(int)value != Event)
                newEventFlag = true;
        }
        else
            newEventFlag = true;
        DifficultyManager.HasNewEvent = newEventFlag;
    }

    public JObject GetSavableDataGlobal()
    {
        var data = new JObject();
        data.Add("Event", (int)Event);
        return data;
    }

    public JObject GetSavableDataGlobalRun()
    {
        return null;
    }

    public JObject GetSavableDataLocal()
    {
        return null;
    }

    public JObject GetSavableDataLocalRun()
    {
        return null;
    }
}
