/*
 * Each time it is enabled, shows the stored count for its configured counter type, or zero if none
 * is recorded.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FunStuffDisplay : MonoBehaviour{

    [SerializeField]
    private FunStuffCounterTypes type;
    [SerializeField]
    TMP_Text counterText;

    void OnEnable(){
        counterText.text = FunStuffProgression.GetCounter(type).ToString();
    }
}
