/// <summary>
/// Process-wide static toggles; values reset to these defaults on each launch unless set elsewhere.
/// </summary>
public static class GlobalOptions
{
	/// <summary>
	/// Toggles whether damage numbers appear or not
	/// </summary>
	public static bool DamageNumbers = false;

	/// <summary>
	/// Toggles whether camera zooms in on combat
	/// </summary>
	public static bool CombatZoom = true;

	/// <summary>
	/// Toggles whether screenshake is enabled
	/// </summary>
	public static bool Screenshake = true;

	/// <summary>
	/// Toggles whether messages of positivity can appear (one on Beat and one on Victory)
	/// </summary>
	public static bool Positivity = false;

	/// <summary>
	/// Toggles the application getting paused while the game is out of focus
	/// </summary>
	public static bool PauseOutFocus = true;
}
