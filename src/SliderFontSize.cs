/*
 * Binds a Slider to a saved float value, loading it on start and saving each change. The static
 * currentValue holds the latest value for other code.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SliderFontSize : MonoBehaviour
{
    public Slider mySlider;
    public static float currentValue;
    private string sliderSavePath = "FontTextSliderValue";

    void Start() {
        Load();
        mySlider.onValueChanged.AddListener(SetSlider);
    }
    
    void OnDestroy() {
        mySlider.onValueChanged.RemoveAllListeners();
    }
    public void SetSlider(float value) {
        currentValue = value;
        Save();
    }
    
    void Save() {
        PlayerPrefs.SetFloat(sliderSavePath, currentValue);
    }

    void Load() {
        // With nothing saved, the value is 0, and that value is pushed into the slider.
        currentValue =  PlayerPrefs.GetFloat(sliderSavePath, 0);
        mySlider.value = currentValue;
    }
}
