/*
 * Keeps the damage numbers option in step between the PlayerPrefs key DamageNumbers,
 * GlobalOptions.DamageNumbers, a ToggleController and a UI Toggle. It is reloaded on every enable,
 * and changes from Toggle() or the UI listener set the global value and save it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetDamageNumbersOnActivate : MonoBehaviour
    {
        [SerializeField ] public bool       state;
        [SerializeField ]
        private     ToggleController toggle;
        [SerializeField]
        private Toggle myToggle;

        void Start()
        {
            if (myToggle)
            {
                myToggle.onValueChanged.AddListener(ChangeToggle);
            }
        }
        
        /// <summary>
        /// On the first enable this runs before Start, so isOn is set before the listener exists;
        /// on later enables a changed isOn calls ChangeToggle, which saves the same value again.
        /// </summary>
        private void OnEnable()
        {
            LoadOption();
        }

        public void Toggle()
        {
            state = !state;
            if (toggle)
            {
                toggle.SetState(state);
            }
            GlobalOptions.DamageNumbers = state;
            SaveOption();
        }

        public void SaveOption()
        {
            PlayerPrefs.SetInt("DamageNumbers", state ? 1 : 0);
        }

        private void ChangeToggle(bool value)
        {
            state = value;
            if (toggle)
            {
                toggle.SetState(state);
            }
            GlobalOptions.DamageNumbers = state;
            Debug.Log(GlobalOptions.DamageNumbers);
            SaveOption();
        }

        public void LoadOption()
        {
            // The default of 1 means damage numbers are on until the option is saved.
            state = PlayerPrefs.GetInt("DamageNumbers", 1) == 1;
            if(toggle)
            {
            toggle.SetState(state);
            }
            GlobalOptions.DamageNumbers = state;
            if (myToggle)
            {
                myToggle.isOn = state;
            }
        }
    }
