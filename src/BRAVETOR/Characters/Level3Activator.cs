/*
 * Toggles two designer-set object lists by character level: Awake hides the activation list, and
 * Start, when the AttributeController reports level 2, turns the default list off and the
 * activation list on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRAVETOR.Characters
{
    public class Level3Activator : MonoBehaviour
    {
        [SerializeField] public List<GameObject> activateOnLevel3;

        [SerializeField] public List<GameObject> deactivateOnLevel3;

        private void Awake()
        {
            Level3ListSetState(false);
        }

        private void Start()
        {
            if (gameObject.GetComponent<AttributeController>().GetLevel() == 2)
            {
                DeactivateDefaultList();
                Level3ListSetState(true);
            }
        }

        public void DeactivateDefaultList()
        {
            foreach (var element in deactivateOnLevel3)
            {
                element.SetActive(false);
            }
        }
        public void Level3ListSetState(bool _state)
        {
            foreach (var element in activateOnLevel3)
            {
                element.SetActive(_state);
            }
        }
    }
}
