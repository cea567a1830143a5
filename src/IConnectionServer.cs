using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Initialize and LoadTicket return IEnumerator, so they run as coroutines and finish only after
/// iteration. The getters return strings and a ConnectionType, and Undefined is available when no
/// platform applies.
/// </summary>
public interface IConnectionServer
{
    /// <summary>
    /// Asynced process to startup server handling
    /// </summary>
    IEnumerator Initialize();

    /// <summary>
    /// Loads an authentication ticket to the server
    /// </summary>
    /// <param name="id">the authentication id for the ticket</param>
    IEnumerator LoadTicket(string id);

    /// <summary>
    /// Returns the client authentication ticket
    /// </summary>
    /// <returns>a authentication ticket string</returns>
    string GetTicket();

    /// <summary>
    /// Returns the client player id
    /// </summary>
    /// <returns>the player id</returns>
    string GetPlayerID();

    /// <summary>
    /// Returns the client player nick
    /// </summary>
    /// <returns>the player nickname</returns>
    string GetPlayerNick();

    /// <summary>
    /// Returns the connection type of the player
    /// </summary>
    /// <returns>the connection of the client</returns>
    ConnectionType GetConnectionType();
}
