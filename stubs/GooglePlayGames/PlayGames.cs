// Stand-in for the Google Play Games plug-in: configuration and activation only; sign-in is not reached here (Social's Authenticate answers false).
namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
		}
	}
}

namespace GooglePlayGames
{
	using GooglePlayGames.BasicApi;

	public static class PlayGamesPlatform
	{
		public static bool DebugLogEnabled;
		public static void InitializeInstance(PlayGamesClientConfiguration config) { }
		public static void Activate() { if (DebugLogEnabled) System.Console.WriteLine("[PlayGames] activated"); }
	}
}
