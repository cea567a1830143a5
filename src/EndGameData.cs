/*
 * Keeps serialized text references for end-game statistics, and its UpdateUI method leaves them
 * unchanged.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;


public class EndGameData : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI EnemiesSlain, StoryInteractions, Bosses, Quests, HeroFirstRun, Score, ExpCurrent, ExpNeeded;


    public void UpdateUI()
    {
      
    }


}
