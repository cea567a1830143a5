/*
 * Keeps a single persistent vsync and frame-rate setting across scenes. It cycles through five
 * presets, applies each to QualitySettings and Application, stores it in PlayerPrefs and shows its
 * localized name. Awake keeps the first instance, destroys any duplicate, then loads, applies and
 * labels the stored option. Next and Prev wrap the index and then save, and saving also applies.
 */
using Lean.Localization;
using TMPro;
using UnityEngine;

public class VsyncFpsType : MonoBehaviour
{
	public void Awake()
	{
		// A copy arriving with a later scene destroys itself, so loading and applying happen only
		// once.
		if (VsyncFpsType.Instance && VsyncFpsType.Instance != this)
		{
			Object.Destroy(base.gameObject);
		}
		else
		{
			VsyncFpsType.Instance = this;
			Object.DontDestroyOnLoad(base.gameObject);
			this.LoadVsyncOption();
			this.UpdateText();
		}
	}

	public void NextVsyncOption()
	{
		// The index wraps around: with totalOptions 5, next from 4 gives 0 and prev from 0 gives
		// 4.
		this.vsyncOption++;
		if (this.vsyncOption >= this.totalOptions)
		{
			this.vsyncOption = 0;
		}
		this.SaveVsyncOption();
		this.UpdateText();
	}

	public void PrevVsyncOption()
	{
		this.vsyncOption--;
		if (this.vsyncOption < 0)
		{
			this.vsyncOption = this.totalOptions - 1;
		}
		this.SaveVsyncOption();
		this.UpdateText();
	}

	public void UpdateText()
	{
		// vsyncOption indexes VsyncOptionNames directly, so it must stay below that array's length
		// of five.
		this.display.text = LeanLocalization.GetTranslationText(this.VsyncOptionNames[this.vsyncOption], "", null, true);
	}

	public void ApplySettings()
	{
		switch (this.vsyncOption)
		{
		case 0:
			QualitySettings.vSyncCount = 1;
			Application.targetFrameRate = -1;
			break;
		case 1:
			// vSyncCount 2 waits for every second refresh, for example 30 fps on a 60 Hz display.
			QualitySettings.vSyncCount = 2;
			Application.targetFrameRate = -1;
			break;
		case 2:
			// Vsync is off, and -1 leaves the frame rate at the platform default.
			QualitySettings.vSyncCount = 0;
			Application.targetFrameRate = -1;
			break;
		case 3:
			QualitySettings.vSyncCount = 0;
			Application.targetFrameRate = 60;
			break;
		case 4:
			QualitySettings.vSyncCount = 0;
			Application.targetFrameRate = 120;
			break;
		}
	}

	public void SaveVsyncOption()
	{
		this.ApplySettings();
		PlayerPrefs.SetInt("vsyncOption", this.vsyncOption);
	}

	public void LoadVsyncOption()
	{
		if (PlayerPrefs.HasKey("vsyncOption"))
		{
			// Without a stored key the field default of 2 is kept, and it is applied either way.
			this.vsyncOption = PlayerPrefs.GetInt("vsyncOption", this.vsyncOption);
		}
		this.ApplySettings();
	}

	public int vsyncOption = 2;

	public int totalOptions = 5;

	private string[] VsyncOptionNames = new string[] { "Vsync 1", "Vsync 2", "Default", "60 fps", "120 fps" };

	[SerializeField]
	private TMP_Text display;

	public static VsyncFpsType Instance;
}
