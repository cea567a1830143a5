using UnityEngine;

public class ForceModifierValue : MonoBehaviour
{
	[SerializeField] private DifficultyModifierOptions modifier;
	[SerializeField] private bool value;

	// Start is called before the first frame update
	void Start()
	{
		// Runs in Start, so the modifier is set only after every Awake in the scene.
		DifficultyManager.SetModifierStatus(modifier, value);
	}
}
