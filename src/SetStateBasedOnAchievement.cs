/*
 * On each enable, sets the target to stateTarget if the achievement is completed and to the
 * opposite otherwise. The target defaults to this object when none is assigned.
 */
using UnityEngine;

    public class SetStateBasedOnAchievement : MonoBehaviour
    {
        [SerializeField] private bool stateTarget;
        [SerializeField] private AchievementCodes achievement;
        [SerializeField] private GameObject objectToChanceState;
        private void OnEnable()
        {
            GameObject _object = objectToChanceState == null ? gameObject : objectToChanceState;
            if (AchievementManager.GetAchievement(achievement).Completed)
            {
                _object.SetActive(stateTarget);
            }
            else
            {
                _object.SetActive(!stateTarget);
            }
        }
    }
