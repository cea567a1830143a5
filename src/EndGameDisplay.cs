using UnityEngine;

/// <summary>
/// Marks the combat scene's end-of-game panel; the results screen switches it off when it opens.
/// </summary>
public class EndGameDisplay : MonoBehaviour
{
}
