using System;

/// <summary>
/// The TCP connection to the battle server; incoming packets go out as the "OnPacket" event.
/// </summary>
public class NetworkManager : Singleton<NetworkManager>
{
    public static bool IsConnected;

    public void InitTCPSocket(Action<bool> callback)
    {
        throw new NotImplementedException();
    }

    public void OnLocalDisconnected()
    {
        throw new NotImplementedException();
    }
}
