/*
 * Holds global tunables as mutable public static fields, which any code can read or change.
 */
using UnityEngine;

public class GameSetting
{
	public static int 	RecoveryType = 1;
	public static int 	RecoveryRate = -50;
	public static int 	RecoveryCount = 1;

	public static int 	BankruptRecoveryRate = 10;

	public static int 	AbbyHelpRatingPeriod = 50;
	public static int 	AbbyHelpRandomPeriod = 30;
	public static int 	AbbyHelpFacebookGold = 10;



	// Tier settings.
	public static int[] 	TierRate = new int[]{1, 3, 5, 5};
	public static int[] 	TierBet = new int[]{50, 75, 100, 200};

	/// <summary>
	/// The {0} slot takes a value through string.Format-style formatting.
	/// </summary>
	public static string 	WebViewURL = "http://finance.yahoo.com/q?s={0}";

	// HealthCheck settings
	public static bool		HEALTH_CHECK_YN = true;
	public static bool		HEALTH_CHECK_PRIVATE = false;

	public static string	HEALTH_CHECK_GOOGLE = "http://www.google.com";
	public static string	HEALTH_CHECK_APPLE = "http://www.apple.com";
	public static float		HEALTH_CHECK_TIMEOUT = 5;
	public static float		HEALTH_CHECK_PERIOD = 10;

}
