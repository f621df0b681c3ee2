/*
 * Starts the game's managers and loads its data at startup. OnInit caps the frame rate and starts
 * RunStart, which creates each manager on its own GameObject and waits for the toy, time and
 * account managers to report ready before going on. It then runs the version check, loads saved
 * account and quest state, sets the ready flag and sends an analytics event. RunCheckVersion
 * fetches a version JSON: if the fetch succeeds it points the asset bundle source at the server's
 * build folder, and if it fails it sets LoadLocalFile so the data tables are read from Resources.
 * InitData then loads every table in a fixed order through LoadData, which passes each one to the
 * Init method that matches its name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using com.adjust.sdk;

public class InitManager : Singleton<InitManager> {

    /// <summary>
    /// Static and shared: RunCheckVersion sets it and LoadData reads it to choose between bundled
    /// Resources and downloaded asset bundles.
    /// </summary>
    public static bool LoadLocalFile = false;

    /// <summary>
    /// Both versions stay 0 unless the version fetch succeeds, and int.TryParse also leaves 0 when
    /// a string fails to parse, so IsAvailableVersion then reports the version as available.
    /// </summary>
    private int srvVersion = 0;
    private int clientVersion = 0;

    protected override void OnInit()
    {
        Application.targetFrameRate = 60;
        // The ready flag is set only when this coroutine reaches its end, so that is when startup
        // counts as finished.
        StartCoroutine(RunStart());
    }

    IEnumerator RunStart()
    {
        CheckInternet.Init();
        // Yields one frame after each manager is created so that its OnInit can run before the
        // next step.
        yield return new WaitForEndOfFrame();
        GameObject goStore = new GameObject();
        goStore.name = typeof(StoreManager).ToString();
        goStore.AddComponent<StoreManager>();
        yield return new WaitForEndOfFrame();
        GameObject goToy = new GameObject();
        goToy.name = typeof(ToyManager).ToString();
        goToy.AddComponent<ToyManager>();
        yield return new WaitForEndOfFrame();
        while (ToyManager.Initialized == false) yield return new WaitForEndOfFrame();
        // TimeManager is created only after ToyManager.Initialized is true, and AccountManager
        // only after TimeManager is ready. The loops poll once per frame, with no timeout.
        GameObject goTime = new GameObject();
        goTime.name = typeof(TimeManager).ToString();
        goTime.AddComponent<TimeManager>();
        yield return new WaitForEndOfFrame();
        while (TimeManager.Initialized == false) yield return new WaitForEndOfFrame();
        GameObject goAccount = new GameObject();
        goAccount.name = typeof(AccountManager).ToString();
        goAccount.AddComponent<AccountManager>();
        yield return new WaitForEndOfFrame();
        while (AccountManager.Initialized == false) yield return new WaitForEndOfFrame();
        GameObject goNetwork = new GameObject();
        goNetwork.name = typeof(NetworkManager).ToString();
        goNetwork.AddComponent<NetworkManager>();
        yield return new WaitForEndOfFrame();
        // NetworkManager, ApiSender, LevelLoader and QuestManager are created without waiting for
        // one another. QuestManager has to exist before QuestManager.Instance.LoadFromFile runs
        // below.
        GameObject goApiSender = new GameObject();
        goApiSender.name = typeof(ApiSender).ToString();
        goApiSender.AddComponent<ApiSender>();

        GameObject goLevelLoader = new GameObject();
        goLevelLoader.name = typeof(LevelLoader).ToString();
        goLevelLoader.AddComponent<LevelLoader>();

        GameObject goQuestManager = new GameObject();
        goQuestManager.name = typeof(QuestManager).ToString();
        goQuestManager.AddComponent<QuestManager>();


        Object.Instantiate(Resources.Load<GameObject>("Prefabs/AudioManager"));

        // Waits for the version check and every data table before saved state is read.
        yield return StartCoroutine(RunCheckVersion());

        AccountManager.Instance.LoadFromFile();
        // QuestManager.LoadFromFile appends to CurrentQuests, so it must run only once per
        // session.
        QuestManager.Instance.LoadFromFile();
        _initialized = true;

        Adjust.trackEvent(new AdjustEvent("b6xmpb"));
    }

    /// <summary>
    /// Returns false when the server version is greater, for example 110 against a client at 100,
    /// and shows a popup whose button opens the store page. Equal versions, or a failed check where
    /// both values are 0, return true.
    /// </summary>
    public bool IsAvailableVersion()
    {
        if (srvVersion > clientVersion) // 현재 버전보다 새로운 버전이 존재
        {
            string storeURL = GetStoreURL();
            MsgPopup.Open("New Version Available!\n Please update to latest verion from the store!",
                () =>
                {
                    Application.OpenURL(storeURL);
                });
            return false;
        }
        return true;
    }

    IEnumerator RunCheckVersion()
    {
        LoadLocalFile = false;

        string PatchURL = string.Format("{0}/{1}/", AuthConfig.CLOUD_FRONT, 1);

        using (WWW wwwLocal = new WWW(AuthConfig.VERSION_URL))
        {
            yield return wwwLocal;

            // On a failed request the data falls back to local files and both versions keep their
            // value of 0.
            if (wwwLocal.error != null)
            {
                LoadLocalFile = true;
                Debug.LogError(string.Format("{0}, {1}", AuthConfig.VERSION_URL, wwwLocal.error));
            }
            else
            {
                // Expects a "version" string and a numeric "build" field in the response.
                var jsonObj = new JSONObject(wwwLocal.text);
                var jsonVersion = jsonObj["version"].str;
                int.TryParse(Util.TrimMid(jsonVersion, '.'), out srvVersion);
                int.TryParse(Util.TrimMid(Application.version, '.'), out clientVersion);

                // The build number becomes the folder of the patch URL: a build of 12 gives
                // CLOUD_FRONT followed by "/12/". The cast drops any fraction.
                var cloudBundleVersion = (int)jsonObj["build"].n;
                PatchURL = string.Format("{0}/{1}/", AuthConfig.CLOUD_FRONT, cloudBundleVersion);
            }

            wwwLocal.Dispose();
        }

        // Asset bundles are set up only in remote mode. In local mode LoadData never calls
        // AssetBundleManager.
        if (LoadLocalFile == false)
        {
            yield return StartCoroutine(InitBundle(PatchURL));
        }

        // Runs in both modes. The tables come from bundles or Resources depending on
        // LoadLocalFile.
        yield return StartCoroutine(InitData());
    }

    /// <summary>
    /// Waits for the cache, sets the bundle source URL and, if a manifest request is returned,
    /// waits for the manifest to load.
    /// </summary>
    IEnumerator InitBundle(string patchURL)
    {
        while (!Caching.ready)
            yield return null;

        AssetBundleManager.SetSourceAssetBundleURL(patchURL);

        AssetBundleLoadManifestOperation request = AssetBundleManager.Initialize();
        if (request != null)
            yield return StartCoroutine(request);
    }

    /// <summary>
    /// Loads the 22 tables one at a time, each awaited before the next. A table that fails to load
    /// is skipped, and loading goes on with the rest.
    /// </summary>
    IEnumerator InitData()
    {
        // 1. localizations
        yield return StartCoroutine(LoadData("localizations"));
        // 2. creatures
        yield return StartCoroutine(LoadData("creatures"));
        // 3. creature_unlock
        yield return StartCoroutine(LoadData("creature_unlock"));
        // 4. hp
        yield return StartCoroutine(LoadData("hp"));
        // 5. powerup items
        yield return StartCoroutine(LoadData("powerup items"));
        // 6. attacks
        yield return StartCoroutine(LoadData("attacks"));
        // 7. xp
        yield return StartCoroutine(LoadData("xp"));
        // 8. quests
        yield return StartCoroutine(LoadData("quests"));
        // 9. upgrades
        yield return StartCoroutine(LoadData("upgrades"));
        // 10. modifiers
        yield return StartCoroutine(LoadData("modifiers"));
        // 11. chests
        yield return StartCoroutine(LoadData("chests"));
        // 12. ai
        yield return StartCoroutine(LoadData("ai"));
        // 13. ai_name
        yield return StartCoroutine(LoadData("ai_name"));
        // 14. obstacles
        yield return StartCoroutine(LoadData("obstacles"));
        // 15. objectives
        yield return StartCoroutine(LoadData("objectives"));
        // 16. item_shop
        yield return StartCoroutine(LoadData("item_shop"));
        // 17. pvp
        yield return StartCoroutine(LoadData("pvp"));
        // 18. pve
        yield return StartCoroutine(LoadData("pve"));
        // 19. pve_abtest
        yield return StartCoroutine(LoadData("pve_abtest"));
        // 20. pve_map
        yield return StartCoroutine(LoadData("pve_map"));
        // 21. greetings
        yield return StartCoroutine(LoadData("greetings"));
        // 22. package
        yield return StartCoroutine(LoadData("item_packages"));

        // These run after all the tables have been tried, even if some of them failed to load.
        EloData.Init();
        QualifyRound.Init();
    }

    /// <summary>
    /// In local mode the asset is read from Resources at "Data/&lt;name&gt;". Otherwise it is
    /// loaded from the "data" bundle under the same name.
    /// </summary>
    IEnumerator LoadData(string fileName)
    {
        TextAsset textAsset = null;

        if (LoadLocalFile)
        {
            textAsset = Resources.Load<TextAsset>(string.Format("Data/{0}", fileName));
        }
        else
        {
            AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync("data", fileName, typeof(TextAsset));
            if (request == null) yield break;
            yield return StartCoroutine(request);
            textAsset = request.GetAsset<TextAsset>();
        }

        // Missing data is only logged, and that table is never initialized, as with a null request.
        if (textAsset == null)
        {
            Debug.LogErrorFormat("Data {0} is not found!", fileName);
            yield break;
        }

        // Names are matched exactly and with case, so "powerup items" needs its space. A name that
        // matches no branch is loaded but passed to nothing.
        if (fileName.Equals("localizations"))
        {
            LocalizationData.Init(textAsset);
        }
        else if (fileName.Equals("creatures"))
        {
            CreatureData.Init(textAsset);
        }
        else if (fileName.Equals("creature_unlock"))
        {
            CreatureUnlockData.Init(textAsset);
        }
        else if (fileName.Equals("hp"))
        {
            HPData.Init(textAsset);
        }
        else if (fileName.Equals("powerup items"))
        {
            PowerUpData.Init(textAsset);
        }
        else if (fileName.Equals("attacks"))
        {
            AttackData.Init(textAsset);
        }
        else if (fileName.Equals("xp"))
        {
            ExpData.Init(textAsset);
        }
        else if (fileName.Equals("quests"))
        {
            QuestData.Init(textAsset);
        }
        else if (fileName.Equals("upgrades"))
        {
            UpgradeData.Init(textAsset);
        }
        else if (fileName.Equals("modifiers"))
        {
            ModifierData.Init(textAsset);
        }
        else if (fileName.Equals("chests"))
        {
            ChestData.Init(textAsset);
        }
        else if (fileName.Equals("ai"))
        {
            AiData.Init(textAsset);
        }
        else if (fileName.Equals("ai_name"))
        {
            // A second table that goes to AiData, loaded after the main "ai" table.
            AiData.InitName(textAsset);
        }
        else if (fileName.Equals("obstacles"))
        {
            ObstacleData.Init(textAsset);
        }
        else if (fileName.Equals("objectives"))
        {
            ObjectiveData.Init(textAsset);
        }
        else if (fileName.Equals("item_shop"))
        {
            ShopData.Init(textAsset);
        }
        else if (fileName.Equals("pvp"))
        {
            PvPData.Init(textAsset);
        }
        else if (fileName.Equals("pve"))
        {
            PvEData.Init(textAsset);
        }
        else if (fileName.Equals("pve_abtest"))
        {
            // The A/B-test table also goes to PvEData, through InitB, after the main "pve" table.
            PvEData.InitB(textAsset);
        }
        else if (fileName.Equals("pve_map"))
        {
            PvEMapData.Init(textAsset);
        }
        else if (fileName.Equals("greetings"))
        {
            GreetingData.Init(textAsset);
        }
        else if (fileName.Equals("item_packages"))
        {
            PackageData.Init(textAsset);
        }
    }

    /// <summary>
    /// The store page that the update popup in IsAvailableVersion opens.
    /// </summary>
    private string GetStoreURL()
    {
        return "https://play.google.com/store/apps/details?id=com.belsalin.sprouts";
    }
}
