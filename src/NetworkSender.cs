/// <summary>
/// Builds and sends the battle packets through NetworkManager.
/// </summary>
public static class NetworkSender
{
    public static void SendAuth(string accountSN, string userName, long lastGameRoomIndex)
    {
        throw new System.NotImplementedException();
    }

    public static void SendJoinGame(int mapId)
    {
        throw new System.NotImplementedException();
    }

    public static void SendForceStart()
    {
        throw new System.NotImplementedException();
    }

    public static void SendPlayerSwap(int i, int j, SWAP_DIRECTION dir)
    {
        throw new System.NotImplementedException();
    }

    public static void SendPlayerClick(int i, int j)
    {
        throw new System.NotImplementedException();
    }

    public static void SendSingleBreak(int i, int j)
    {
        throw new System.NotImplementedException();
    }

    public static void SendPlayerWin()
    {
        throw new System.NotImplementedException();
    }

    public static void SendPlayerWinAI()
    {
        throw new System.NotImplementedException();
    }
}
