using UnityEngine;

internal interface ICaptureState
{
    /// <summary>
    /// Implementations receive the point as context so that state changes go through SetState.
    /// </summary>
    float ProggressBar(ICapturePoint context);

    /// <summary>
    /// Control update
    /// </summary>
    /// <param name="teamPlayer">porcentage of player team team occupation</param>
    /// <param name="teamEnemy">porcentage of enemy team occupation</param>
    void ControlUpdate(ICapturePoint context, float teamPlayer, float teamEnemy);
}
