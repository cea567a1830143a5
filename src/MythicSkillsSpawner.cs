/*
 * Outside debug mode and layer 0, enables the godSkills entry for each active deity index. After
 * each combat ends it reports every active deity to the achievement event. Deity indices are used
 * directly as list positions.
 */
using System.Collections.Generic;
using UnityEngine;

public class MythicSkillsSpawner : MonoBehaviour {
    [SerializeField] private bool debug;

    [SerializeField] private List<GameObject> godSkills = new List<GameObject>();

    private void Start() {
        if (debug || MapGlobalInfo.IsLayer0()) {
            return;
        }

        MythicData.GetActiveDeities().ForEach(x => godSkills[x].SetActive(true));
        CombatSpawner.Instance.OnCombatEnd += Achiev;
    }

    private void OnDisable() {
        CombatSpawner.Instance.OnCombatEnd -= Achiev;
    }

    private void Achiev() {
        foreach (int x in MythicData.GetActiveDeities()) {
            AchievementManager.OnMythicVariant?.Invoke(x);
        }
    }
}
