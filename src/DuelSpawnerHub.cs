/*
 * Sets up and starts each duel combat. Start reports run progress to the server and clears enemy
 * data. Turns 1, 4 and 7 are rounds against Nana, with spawn counts and stat bonuses set here;
 * every other turn loads an opponent. It then starts the loading countdown, instantiates the
 * current variant's object and waits the same delay. After that it registers both parties with the
 * history, spawns both sides, and one frame later raises the combat start event. When combat is
 * about to end it tries the immortality skill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DuelSpawnerHub : MonoBehaviour
{
    [SerializeField] private DuelSpawner playerSpawner;
    [SerializeField] private DuelSpawner enemySpawner;

    [SerializeField] private BaseSkill immortalitySkill;

    /// <summary>
    /// The default matches the turn-1 values; SetUpNanaRound replaces the list on every Nana round.
    /// </summary>
    [HideInInspector] public List<int> NanaSpawnData = new() { 2, 0, 0, 0 };
    [HideInInspector] public AttributeController NanaAttributeController;

    private const float startDelay = 3f;

    public static DuelSpawnerHub Instance;

    private void Awake()
    {
        Instance = this;
        NanaAttributeController = GetComponent<AttributeController>();
    }

    private void OnEnable()
    {
        CombatSpawner.OnBeforeCombatEnd += OnCombatEnd;
    }

    private void OnDisable()
    {
        CombatSpawner.OnBeforeCombatEnd -= OnCombatEnd;
    }

    private IEnumerator Start()
    {
        DuelServerComs.Instance.ProgressRun();
        DuelPartyData.Instance.ClearEnemyData();

        switch (DuelProgressManager.CurrentTurn)
        {
            case 1:
            case 4:
            case 7:
                SetUpNanaRound();
                break;
            default:
                DuelPartyData.Instance.LoadOpponent();
                break;
        }

        // The countdown and the wait below share startDelay, so spawning happens as the countdown
        // ends.
        LoadingScreenController.Instance.StartCountdown(startDelay);

        GameObject variantObject = DuelProgressManager.GetCurrentDuelVariant().VariantObject;

        if (variantObject)
            Instantiate(variantObject, null).SetActive(true);

        yield return new WaitForSeconds(startDelay);

        DuelHistoryManager.Instance.RegisterParties();

        playerSpawner.Spawn();
        enemySpawner.Spawn();

        yield return null;

        CombatSpawner.Instance.OnCombatStart?.Invoke();
    }

    /// <summary>
    /// Team 1 is the player side; any other team number gets the enemy spawner.
    /// </summary>
    public static DuelSpawner GetDuelSpawner(int team)
    {
        return GetDuelSpawner(team == 1);
    }
    public static DuelSpawner GetDuelSpawner(bool isPlayer)
    {
        if (!isPlayer)
            return Instance.enemySpawner;

        return Instance.playerSpawner;
    }

    /// <summary>
    /// The result flag passed in is ignored, and so is the skill's out value.
    /// </summary>
    private void OnCombatEnd(bool _)
    {
        immortalitySkill.TrySkill(out float _);
    }

    private void SetUpNanaRound()
    {
        DuelPartyData.Instance.PreparePlayerCards();
        enemySpawner.NanaRound = true;

        // Turn 1 only sets the counts; turn 7 uses larger counts and exactly double the bonus
        // values of turn 4, for example hp 100 becomes 200 and armor 1 becomes 2.
        switch (DuelProgressManager.CurrentTurn)
        {
            case 1:
                NanaSpawnData = new() { 2, 0, 0, 0 };
                break;
            case 4:
                NanaSpawnData = new() { 5, 3, 0, 0 };
                NanaAttributeController.AddAttributeValue("hp", new AttributeValue(0, 100));
                NanaAttributeController.AddAttributeValue("ad", new AttributeValue(3, 0));
                NanaAttributeController.AddAttributeValue("ap", new AttributeValue(3, 0));
                NanaAttributeController.AddAttributeValue("armor", new AttributeValue(1, 0));
                break;
            case 7:
                NanaSpawnData = new() { 7, 5, 0, 1 };
                NanaAttributeController.AddAttributeValue("hp", new AttributeValue(0, 200));
                NanaAttributeController.AddAttributeValue("ad", new AttributeValue(6, 0));
                NanaAttributeController.AddAttributeValue("ap", new AttributeValue(6, 0));
                NanaAttributeController.AddAttributeValue("armor", new AttributeValue(2, 0));
                break;
        }
    }
}
