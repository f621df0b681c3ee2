/*
 * Copies settings set in the inspector (server addresses, packet id, character name, offline flag
 * and locale) into static fields during initialization, so code such as ApiSender can read them
 * without holding a reference to the scene object. The bucket-based URLs include the application
 * version.
 */
using UnityEngine;

public class AuthConfig : SceneSingleton<AuthConfig>
{
	public static string S3_NAME;
	public static string CLOUD_FRONT;

	public string s3;
	public string cloudFront;

	public static string API_SRV_URL;
	public static string GAME_SRV_URL;
	public static string VERSION_URL;

	public string apiServerLiveUrl;
	public string apiServerStageUrl;

	public static string DEFAULT_GAME_SRV_ADDR;
	public static ushort DEFAULT_GAME_SRV_PORT;

	public string gameServerAddr;
	public ushort gameServerPort;

	public static string PACKET_GUID;
	public string packetGuid;

	public static string CHAR_NAME;
	public string charName;

	public static bool USE_LOCAL_SERVER;
	public bool useLocalServer;

	public static bool OFFLINE;
	public bool offline;

    public static int DEFAULT_LOCALE;

	public SystemLanguage locale;

    protected override void OnInit()
    {
		// Dots in the version become underscores, so s3 "bucket" with version 1.2.3 gives
		// "bucket_1_2_3", and GAME_SRV_URL becomes "bucket_1_2_3/servers.json".
		S3_NAME = string.Format("{0}_{1}", s3, Application.version.Replace('.', '_'));
		CLOUD_FRONT = string.Format("{0}_{1}", cloudFront, Application.version.Replace('.', '_'));

        GAME_SRV_URL = string.Format("{0}/servers.json", S3_NAME);
        API_SRV_URL = apiServerLiveUrl;
        VERSION_URL = string.Format("{0}/version.json", S3_NAME);
		DEFAULT_GAME_SRV_ADDR = gameServerAddr;
		DEFAULT_GAME_SRV_PORT = gameServerPort;
		PACKET_GUID = packetGuid;
		CHAR_NAME = charName;
		USE_LOCAL_SERVER = useLocalServer;
		OFFLINE = offline;
        SystemLanguage lang = SystemLanguage.English;

        // Mobile builds follow the device language; other platforms use the locale set in the
        // inspector.
        if (Util.IsMobilePlatform())
        {
            lang = Application.systemLanguage;
        }
        else
        {
            lang = locale;
        }

        DEFAULT_LOCALE = (int)lang;
		LocalizationData.language = lang;
	}
}
