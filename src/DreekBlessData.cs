using UnityEngine;

/// <summary>
/// One god's blessing in the Dreek zone: icon and tooltip key for the shop panel, and the combat
/// objects spawned when the god wins (bless) or loses (curse) the contest.
/// </summary>
[CreateAssetMenu(fileName = "DreekBless", menuName = "King/Dreek/Bless")]
public class DreekBlessData : ScriptableObject
{
    public Sprite Icon;
    public string TooltipKey;
    public GameObject BlessSkill;
    public GameObject CurseSkill;
}
