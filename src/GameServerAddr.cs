/// <summary>
/// Plain holder that pairs a server URL with its port number.
/// </summary>
public class GameServerAddr
{
    public string url;
    public int port;
}
