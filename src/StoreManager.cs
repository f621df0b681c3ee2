/*
 * Signs the player in to Google Play Games when the singleton starts. OnInit calls LoadAchievments
 * and then InitGPGS. Off mobile the manager is marked ready at once. On mobile it activates
 * PlayGamesPlatform and signs in automatically unless the GPGS_AUTO_SIGNING preference is set to
 * something other than 1.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class StoreManager : Singleton<StoreManager> {

    public static string STORE_URL = "market://details?id=com.belsalin.sprouts";

    private List<AchievementData> _testAchieves = new List<AchievementData>();

    private Dictionary<string, AchievementData> _achievementMaps = new Dictionary<string, AchievementData>();

    protected override void OnInit()
    {
        LoadAchievments();
        InitGPGS();
    }

    private void InitGPGS()
    {
        if (Util.IsMobilePlatform() == false)
        {
            _initialized = true;
            return;
        }

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

        // Activate the Google Play Games platform
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
        // The default of 1 means automatic sign-in happens until another value is stored.
        int isAuto = PlayerPrefs.GetInt("GPGS_AUTO_SIGNING", 1);
        if (isAuto == 1)
        {
            Authenticate();
        }
        else
        {
            _initialized = true;
        }
    }

    /// <summary>
    /// The ready flag is set whether sign-in succeeds or fails, since the callback ignores success,
    /// and it is set at once if the user is already signed in.
    /// </summary>
    public void Authenticate()
    {
        if (Social.localUser.authenticated == false)
        {
            // authenticate user:
            Social.localUser.Authenticate((bool success) =>
            {
                _initialized = true;
            });
        }
        else
        {
            _initialized = true;
        }
    }

    public void OpenReview()
    {
        var didReview = PlayerPrefs.GetInt("Open_Review", 0);
        if (didReview > 0)
        {
            return;
        }
    }

    public void OpenFBLike()
    {
    }


    private void LoadAchievments()
    {
    }
}
