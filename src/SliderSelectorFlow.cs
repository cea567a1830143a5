/*
 * Requires a Button and a SimpleButtonSelector on the object, and in Awake caches the Button and
 * the first Slider found among its children.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button), typeof(SimpleButtonSelector))]
public class SliderSelectorFlow : MonoBehaviour {
    Selectable selectable;
    Button button;
    Slider slider;


    void OnEnable() {
    }

    private void Awake() {
        button = GetComponent<Button>();
        slider = GetComponentInChildren<Slider>();
    }

    void Start() {
        
    }
}
