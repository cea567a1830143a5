using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dreek combat scene: spawns the standing blessings and curses of the two gods, counts the fallen
/// followers of each god, and on victory scores the round for the god with more of them (a tie is
/// a draw). The round's trophy goes to ProgressManager.lastTrophyTo for the results screen.
/// </summary>
public class DreekGodScore : MonoBehaviour
{
    private const int RedTrophy = 0;
    private const int BlueTrophy = 1;
    private const int DrawTrophy = 2;

    public static DreekGodScore Instance;

    [SerializeField] private string redTag = "redGod";
    [SerializeField] private string blueTag = "blueGod";

    private int redKills;
    private int blueKills;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        List<DreekBlessData> blesses = DreekProgressController.GetDreekBlessDatas();
        (int current, int previous) = DreekProgressController.ScoreResult;
        if (DreekProgressController.IsOverMinimum)
        {
            SpawnSkills(blesses[0], blesses[2], current);
        }

        SpawnSkills(blesses[1], blesses[3], previous);
    }

    private void OnEnable()
    {
        QuestManager.OnElimination += CountKill;
        CombatSpawner.OnBeforeCombatEnd += ScoreRound;
    }

    private void OnDisable()
    {
        QuestManager.OnElimination -= CountKill;
        CombatSpawner.OnBeforeCombatEnd -= ScoreRound;
    }

    private void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    /// <summary>
    /// The winning god blesses, the other curses; nothing on a draw or without a result.
    /// </summary>
    private void SpawnSkills(DreekBlessData red, DreekBlessData blue, int winner)
    {
        if (winner != DreekProgressController.Red && winner != DreekProgressController.Blue) return;

        SpawnSkill(red, winner == DreekProgressController.Red);
        SpawnSkill(blue, winner == DreekProgressController.Blue);
    }

    private void SpawnSkill(DreekBlessData data, bool bless)
    {
        if (!data) return;

        GameObject skill = bless ? data.BlessSkill : data.CurseSkill;
        if (skill) Instantiate(skill, transform).SetActive(true);
    }

    private void CountKill(EntityController entity)
    {
        if (!entity) return;
        if (entity.IsOfTag(redTag)) redKills++;
        else if (entity.IsOfTag(blueTag)) blueKills++;
    }

    private void ScoreRound(bool victory)
    {
        if (!victory) return;

        int winner = redKills > blueKills ? DreekProgressController.Red
            : blueKills > redKills ? DreekProgressController.Blue
            : DreekProgressController.Draw;
        DreekProgressController.AddRound(winner);
        ProgressManager.Instance.lastTrophyTo = winner == DreekProgressController.Red ? RedTrophy
            : winner == DreekProgressController.Blue ? BlueTrophy
            : DrawTrophy;
        // One score per fight.
        CombatSpawner.OnBeforeCombatEnd -= ScoreRound;
    }
}
