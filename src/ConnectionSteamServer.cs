using System.Collections;
using Steamworks;
using UnityEngine;

/// <summary>
/// Supplies Steam identity for server calls: the player ID, the nickname and a Web API auth ticket.
/// The constructor registers a Steam callback. LoadTicket requests a ticket and waits on a
/// condition about serverTicket. The callback then stores the ticket as a hex string that GetTicket
/// returns.
/// </summary>
public class ConnectionSteamServer : IConnectionServer
{
    protected Callback<GetTicketForWebApiResponse_t> getTicketForWebApiCallback;

    /// <summary>
    /// "-1" until a ticket is requested; LoadTicket sets it to "" and the callback fills it in.
    /// </summary>
    string serverTicket = "-1";

    public ConnectionType GetConnectionType()
    {
        return ConnectionType.Steam;
    }

    public IEnumerator Initialize()
    {
        yield break;
    }

    public ConnectionSteamServer()
    {
        getTicketForWebApiCallback = Callback<GetTicketForWebApiResponse_t>.Create(SteamCallAux);
    }

    public IEnumerator LoadTicket(string id)
    {
        if (!ConnectionManager.Connected) yield break;

        serverTicket = "";
        SteamUser.GetAuthTicketForWebApi(id);
        yield return WickedExtensions.WaitBool(() => (serverTicket == ""));
    }

    public string GetTicket()
    {
        return serverTicket;
    }

    public string GetPlayerID()
    {
        // "-1" is the ID reported when Steam is not connected.
        if (!ConnectionManager.Connected) return "-1";

        return SteamUser.GetSteamID().ToString();
    }

    public string GetPlayerNick()
    {
        if (!ConnectionManager.Connected) return "";

        return SteamFriends.GetPersonaName();
    }

    void SteamCallAux(GetTicketForWebApiResponse_t pCallback)
    {
        // Converts only the first m_cubTicket bytes to hex and strips the dashes; for example,
        // bytes 0x0A,0xFF give "0AFF".
        serverTicket = System.BitConverter.ToString(pCallback.m_rgubTicket, 0, pCallback.m_cubTicket).Replace("-", string.Empty);
    }
}
