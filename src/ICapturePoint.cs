using UnityEngine;

/// <summary>
/// The team flag is true for the player team and false for the enemy team.
/// </summary>
internal interface ICapturePoint
{
    /// <summary>
    /// Sets new capture state
    /// </summary>
    void SetState(ICaptureState newState);
    /// <summary>
    /// Sets capture team
    /// </summary>
    void SetControllerTeam(bool playerTeam);

    /// <summary>
    /// shows the contested text
    /// </summary>
    void ShowContested();

}
