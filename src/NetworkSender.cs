/// <summary>
/// Builds and sends the battle packets through NetworkManager.
/// </summary>
public static class NetworkSender
{
    public static void SendAuth(string accountSN, string userName, long lastGameRoomIndex)
    {
        Send(new CS_CheckAuthReq { accountSN = accountSN, userName = userName, lastGameRoomIndex = lastGameRoomIndex });
    }

    public static void SendJoinGame(int mapId)
    {
        Send(new CS_JoinGameReq { mapId = mapId });
    }

    public static void SendForceStart()
    {
        Send(new CSPacket(CSProtocol.CS_FORCE_START_REQ));
    }

    public static void SendPlayerSwap(int i, int j, SWAP_DIRECTION dir)
    {
        Send(new CS_CellReq(CSProtocol.CS_PLAYER_SWAP) { i = i, j = j, dir = (int)dir });
    }

    public static void SendPlayerClick(int i, int j)
    {
        Send(new CS_CellReq(CSProtocol.CS_PLAYER_CLICK) { i = i, j = j });
    }

    public static void SendSingleBreak(int i, int j)
    {
        Send(new CS_CellReq(CSProtocol.CS_SINGLE_BREAK) { i = i, j = j });
    }

    /// <summary>
    /// The opponent is the AI board on this device (the battle server only pairs the player with an
    /// AI name), so the match ends here whether or not the result went to the server.
    /// </summary>
    public static void SendPlayerWin()
    {
        Send(new CSPacket(CSProtocol.CS_PLAYER_WIN));
        PlayStage.Instance.EndMatch(true);
    }

    /// <summary>
    /// The opponent (or, on a PvE stage, the clock) wins.
    /// </summary>
    public static void SendPlayerWinAI()
    {
        Send(new CSPacket(CSProtocol.CS_PLAYER_WIN_AI));
        PlayStage.Instance.EndMatch(false);
    }

    // Unconnected, nothing is sent.
    static void Send(CSPacket packet)
    {
        if (NetworkManager.IsConnected)
            NetworkManager.Instance.Send(packet);
    }
}
