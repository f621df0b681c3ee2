/*
 * Keeps the signed-in player's User record in memory as a singleton and keeps it in step with two
 * server channels: JSON API replies and socket packets. OnInit subscribes OnPacket to the
 * "OnPacket" event and creates the User. RequestLogin chains the login request, the heart recharge
 * and the daily quest request. OnApiReceiver reads each reply's "cmd" and passes successful
 * replies to a P_ handler. The handler copies server values into _currentUser, persists them
 * through the User's Save methods, and reports economy events through NPA.NPAccount and Adjust. On
 * the socket side, a hello packet makes the client send its auth, and the auth reply resolves the
 * callback that InitNetwork stored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using com.adjust.sdk;

/// <summary>
/// Static members reach the live object through the base class's _instance. CurrentUser checks it
/// for null. IsLocalPlayer does not, so IsLocalPlayer needs OnInit to have run first.
/// </summary>
public class AccountManager : Singleton<AccountManager>
{
	/// <summary>
	/// OnInit creates this object once, and every handler below changes it in place. Anything
	/// holding a reference from CurrentUser, GetTeamCreatures or GetHasCreatures sees these
	/// updates.
	/// </summary>
	User _currentUser;

    static string _accountName;
    /// <summary>
    /// Written through the RoomIndex setter. It has no effect on authentication until
    /// SetGameRoomIndex copies it into _lastGameRoomIndex.
    /// </summary>
    static long _roomIndex;
    /// <summary>
    /// Sent to the socket server with each auth in _GC_HELLO_NOTI. OnInit zeroes it and _roomIndex
    /// together, so a fresh instance authenticates with room 0.
    /// </summary>
    static long _lastGameRoomIndex;
    static string _lastEnemyName;
    /// <summary>
    /// This field and the next two are filled by P_USER_ADD_CHEST from the latest add-chest reply.
    /// Being static, they keep those values until another such reply overwrites them.
    /// </summary>
    static string _newChestName;
    static int _newTierBonus;
    static int _newChestSlotNumber;

    /// <summary>
    /// Set by InitNetwork. It is called with false when the socket fails to connect, and otherwise
    /// with the auth outcome in _GC_CHECK_AUTH_RES.
    /// </summary>
    OnServerAuthed _authCallback;
	
	/// <summary>
	/// Compares with string.Equals, which is ordinal and case-sensitive, so "ab12" and "AB12" count
	/// as different players. It dereferences _instance and _currentUser without a null check.
	/// </summary>
	public static bool IsLocalPlayer(string userId)
	{
        if (_instance._currentUser.AccountSN.Equals(userId))
            return true;
        return false;
    }

    public static string LastEnemyName
    {
        get { return AccountManager._lastEnemyName; }
        set { AccountManager._lastEnemyName = value; }
    }

    /// <summary>
    /// Write-only. Readers get the value through LastGameRoomIndex only after SetGameRoomIndex has
    /// run.
    /// </summary>
    public static long RoomIndex
    {
        set { AccountManager._roomIndex = value; }
    }

    public static long LastGameRoomIndex
    {
        get { return AccountManager._lastGameRoomIndex; }
    }
    /// <summary>
    /// Order matters. With RoomIndex = 42 and then SetGameRoomIndex(), LastGameRoomIndex becomes
    /// 42, and the next GC_HELLO_NOTI sends 42 in its auth. Calling it before setting RoomIndex
    /// copies the old value.
    /// </summary>
    public static void SetGameRoomIndex()
    {
        AccountManager._lastGameRoomIndex = AccountManager._roomIndex;
    }

    /// <summary>
    /// Returns null instead of throwing when the singleton has not been created yet. Callers of
    /// this property must handle null.
    /// </summary>
    public static User CurrentUser
    {
		get {
            if (AccountManager._instance == null)
                return null;
            return AccountManager._instance._currentUser;
        }
    }

    public static string NewChestName
    {
        get { return AccountManager._newChestName; }
    }

    public static int NewTierBonus
    {
        get { return AccountManager._newTierBonus; }
    }

    public static int NewChestSlotNumber
    {
        get { return AccountManager._newChestSlotNumber; }
    }

    /// <summary>
    /// Subscribes to packets first. It then zeroes the static pending reward amounts on
    /// UICollectStar and UICollectPvP, which P_USER_FINISH_PVP_STAGE fills later. Finally it
    /// creates the User under the current account serial and clears both room indices before
    /// marking the singleton initialised.
    /// </summary>
    protected override void OnInit()
    {
        UnityEventManager.StartListeningPacketEvent("OnPacket", OnPacket);

        UICollectStar.AddStars = 0;
        UICollectPvP.AddGolds = 0;
        UICollectPvP.AddMedals = 0;

        _currentUser = new User();
        // The User takes its AccountSN from ToyManager here. IsLocalPlayer and the socket auth
        // both compare or send this value.
        _currentUser.AccountSN = ToyManager.Instance.AccountSN;
        _roomIndex = 0;
        _lastGameRoomIndex = 0;
        _initialized = true;
    }

    /// <summary>
    /// Removes the same delegate that OnInit registered, so packets arriving after close no longer
    /// reach this instance.
    /// </summary>
    protected override void OnClose()
    {
        UnityEventManager.StopListeningPacketEvent("OnPacket", OnPacket);
    }

    /// <summary>
    /// Builds one entry per team creature in team order, using the total of its HP layout. A
    /// creature whose cData is null is skipped, so the list can be shorter than teamCreatures. For
    /// example, a team of three whose second creature has no data gives two entries, and index 1
    /// then belongs to the third creature.
    /// </summary>
    public List<int> GetTotalHPs()
    {
        List<int> HPs = new List<int>();
        for(int i = 0; i< _currentUser.teamCreatures.Count; i++)
        {
            CreatureData data = _currentUser.teamCreatures[i].cData;
            // A creature's hit points are the total of its HP layout, as SproutCharacter reads them.
            if (data != null)
                HPs.Add(HPData.Get(data.attack_layout).total);
        }
        return HPs;
    }

    /// <summary>
    /// Returns the User's own list object rather than a new list, so changes made by the caller
    /// change the team itself.
    /// </summary>
    public List<UserCreature> GetTeamCreatures()
    {
        return _currentUser.teamCreatures;
    }

    /// <summary>
    /// Returns the User's own owned-creature list. The gacha and shop handlers find creatures in
    /// this list by name and add to their counts.
    /// </summary>
    public List<UserCreature> GetHasCreatures()
    {
        return _currentUser.hasCreatures;
    }

    public void LoadFromFile()
    {
        _currentUser.LoadFromFile();
    }

    /// <summary>
    /// Refreshes the analytics defaults, then captures the heart count and last charge time before
    /// the login request goes out. The recovery calculation uses those captured values, not values
    /// the login reply may have loaded. The callback gets true only after both login and heart
    /// charge return OK. It gets false on ERR_NETWORK from either call, and any other error code
    /// calls it not at all.
    /// </summary>
    public void RequestLogin(OnLoginCompleted callback)
	{
        SetMAPEventDefault();
        string accountSN = ToyManager.Instance.AccountSN;
        // Sent to the login request as a fixed value of 0.
        int platform = 0;
        int heart = _currentUser.Heart;
        DateTime lastHeartChargeTime = _currentUser.LastHeartChargeTime;

        ApiSender.Instance.P_ACCOUNT_GET_LOGIN_NPSN(accountSN, platform, _currentUser.PvEStageNo, (JSONObject recv) =>
        {
            if ((int)recv["errno"].n == ReturnCode.OK)
            {
                // Moves the login progress bar to 0.7 over 1.5 seconds while the heart charge is
                // worked out and sent.
                LoginStage.Instance.RunProgress(0.7f, 1.5f, "Replenishing lives...");

                // Integer division drops partial intervals. Suppose a recovery time of 600
                // seconds: 1799 seconds since the last charge with 2 hearts gives 2 + 2 = 4,
                // capped at MAX_HEART. The leftover 599 seconds is lost, because the next line
                // resets the charge time to now.
                double diff = DateTime.UtcNow.Subtract(lastHeartChargeTime).TotalSeconds;
                heart = Math.Min(heart + (int)(diff / UserDef.HEART_RECOVERY_TIME), UserDef.MAX_HEART);

                // Resets the local charge time before the server confirms the charge. The next
                // login therefore counts recovery from this moment.
                _currentUser.LastHeartChargeTime = DateTime.UtcNow;

                // Writes UserId into the analytics defaults again. It replaces the key when
                // present and adds it otherwise, so later events carry the player id. A null
                // dictionary skips the update.
                Dictionary<string, object> Params = NPA.NPAccount.Instance.GetMapFieldDefaultValues();

                if (Params != null)
                {
                    if (Params.ContainsKey("developer_player_id"))
                        Params["developer_player_id"] = _currentUser.UserId.ToString();
                    else
                        Params.Add("developer_player_id", _currentUser.UserId.ToString());

                    NPA.NPAccount.Instance.SetMapFieldDefaultValues(Params);
                }
                // Sends the recovered count along with HeartSeqStr from the User. Only this reply
                // decides whether the login callback reports success.
                ApiSender.Instance.P_USER_CHARGE_HEART(heart, _currentUser.HeartSeqStr, (JSONObject recv2) =>
                {
                    if ((int)recv2["errno"].n == ReturnCode.OK)
                    {
                        // Logs the login funnel step and a successful Fabric Answers login only
                        // after the heart charge succeeds. A login with a failed charge is not
                        // counted as a success.
                        NPA.NPAccount.Instance.ReportMapCustomEvent("funnel", new Dictionary<string, object>() { { "funnel_step", "login" } });
                        Fabric.Answers.Answers.LogLogin("TOY", true, null);

                        LoginStage.Instance.RunProgress(0.9f, 1.5f, "Waking up creatures...");

                        callback(true);
                    }
                    else if ((int)recv2["errno"].n == ReturnCode.ERR_NETWORK)
                    {
                        Fabric.Answers.Answers.LogLogin("TOY", false, new Dictionary<string, object>() { { "error", "err_network" } });
                        Debug.Log("Login ERR_NETWORK : " + recv);
                        callback(false);
                    }
                });

                // Sent at once after the heart charge request, without waiting for its reply, so
                // both requests are in flight together. This callback does nothing with the reply.
                ApiSender.Instance.P_USER_GET_DAILY_QUEST((JSONObject recv2) =>
                {
                });
            }
            else if ((int)recv["errno"].n == ReturnCode.ERR_NETWORK)
            {
                Fabric.Answers.Answers.LogLogin("TOY", false, new Dictionary<string, object>() { { "error", "err_network" } });
                Debug.Log("Login ERR_NETWORK : " + recv);
                callback(false);
            }
        });
    }

    /// <summary>
    /// Stores the callback before opening the socket, because the reply that resolves it arrives
    /// later through OnPacket. Only a failed connection resolves it here. On success the chain is
    /// GC_HELLO_NOTI, then SendAuth, then GC_CHECK_AUTH_RES. A second call before the auth reply
    /// replaces the pending callback.
    /// </summary>
    public void InitNetwork(OnServerAuthed callback = null)
    {
        _authCallback = callback;
        NetworkManager.Instance.InitTCPSocket((bool connected) =>
        {
            if (!connected)
            {
                if (_authCallback != null)
                {
                    _authCallback(false);
                }
            }
        });
    }

    // Account packet handler
    void OnPacket(SCPacket packet)
	{
		// Casts the raw protocol number to GCProtocol and handles three of its values. All other
		// packets fall through the switch and are ignored by this manager.
		GCProtocol proto = (GCProtocol)packet.proto;
		switch(proto)
		{
            case GCProtocol.GC_HELLO_NOTI:
                _GC_HELLO_NOTI(packet);
                break;
            case GCProtocol.GC_CHECK_AUTH_RES:
                _GC_CHECK_AUTH_RES(packet);
                break;
            case GCProtocol.GC_SERVER_NOTICE_NOTI:
                _GC_SERVER_NOTICE(packet);
                break;
        }
    }

    /// <summary>
    /// Replies to the server's hello with the account serial, the user name and the last game room
    /// index. If SetGameRoomIndex has never run, the room index sent is 0.
    /// </summary>
    void _GC_HELLO_NOTI(SCPacket pkt)
    {
        NetworkSender.SendAuth(_currentUser.AccountSN, _currentUser.UserName, _lastGameRoomIndex);
    }

    void _GC_CHECK_AUTH_RES(SCPacket pkt)
    {
        // The switch in OnPacket matched GC_CHECK_AUTH_RES, so this cast is expected to yield a
        // GC_CheckAuthRes. The handler branches only on kReturnCode.
        GC_CheckAuthRes actual = pkt as GC_CheckAuthRes;
        // Code 10002 closes the account popup and logs success. Code 10003 sends the player back
        // to the login scene. Any other code only logs the server message and the code.
        if (actual.kReturnCode == 10002)
        {
            AccountPopup.Close();
            Debug.Log(string.Format("{0} has signed in successfully", _currentUser.AccountSN));
        }
        else if (actual.kReturnCode == 10003)
        {
            SceneLoading.MoveLogin();
        }
        else
        {
            Debug.Log(string.Format("{0} has failed to authenticate : {1} code:({2})", _currentUser.AccountSN, actual.szSvrMsg, actual.kReturnCode));
        }
        // The pending callback runs for the first auth reply only, told whether it was accepted
        // (10002), and is then cleared.
        if (_authCallback != null)
        {
            _authCallback(actual.kReturnCode == 10002);
            _authCallback = null;
        }
    }

    void _GC_SERVER_NOTICE(SCPacket pkt)
    {
        // Shows the server's text in a warning popup titled "SERVER_NOTICE". Every notice packet
        // opens one popup.
        GC_ServerNotice actual = pkt as GC_ServerNotice;
        WarningPopup.Open("SERVER_NOTICE", actual.msg);
    }

    /// <summary>
    /// Overwrites the default analytics fields from the current User. The indexer adds keys that
    /// are missing. For example, IsBTester true writes "Balance_A" into both experiment fields, and
    /// false writes "Balance_B". RequestLogin calls this first, so at that point the values reflect
    /// whatever the User held before the login reply.
    /// </summary>
    public void SetMAPEventDefault() {
        // Create the map field defaul values for all events
        Dictionary<string, object> Params = NPA.NPAccount.Instance.GetMapFieldDefaultValues();

        if (Params != null)
        {
            Params["developer_player_id"] = _currentUser.UserId.ToString();
            Params["app_version"] = Application.version;
            // Uses the static CurrentUser here while the other lines use _currentUser. After
            // OnInit both refer to the same User object.
            Params["experiment_id"] = (CurrentUser.IsBTester ? "Balance_A" : "Balance_B");
            Params["experiment_name"] = (CurrentUser.IsBTester ? "Balance_A" : "Balance_B");
            Params["player_level"] = _currentUser.CurrentLv;
            Params["player_rank"] = _currentUser.PvpTier;
            NPA.NPAccount.Instance.SetMapFieldDefaultValues(Params);

            Debug.Log("developer_player_id: " + Params["developer_player_id"]);
            Debug.Log("app_version: " + Params["app_version"]);
            Debug.Log("player_level: " + Params["player_level"]);
            Debug.Log("player_rank: " + Params["player_rank"]);
        }
    }

    /// <summary>
    /// Reads "cmd" and "errno" as numbers. Only errno 0 runs a handler, and any other value is
    /// logged with the protocol name. The caller's callback runs in both cases, after the handler,
    /// so a caller that checks errno itself sees User state already updated. Commands not listed
    /// reach the default case, and only the callback runs for them.
    /// </summary>
    public void OnApiReceiver(JSONObject jsonObject, OnApiCallBack callback)
    {
        ApiProtocol apiProtocol = (ApiProtocol)(int)jsonObject["cmd"].n;
        int err = (int)jsonObject["errno"].n;
        if (err == 0)
        {
            switch (apiProtocol)
            {
                case ApiProtocol.P_USER_UNLOCK_ALL_CREATURE:
                    P_USER_UNLOCK_ALL_CREATURE(jsonObject);
                    break;
                case ApiProtocol.P_USER_CHOOSE_3RD_CREATURE:
                    P_USER_CHOOSE_3RD_CREATURE(jsonObject);
                    break;
                case ApiProtocol.P_USER_SET_CREATURE:
                    P_USER_SET_CREATURE(jsonObject);
                    break;
                case ApiProtocol.P_USER_UPGRADE_CREATURE:
                    P_USER_UPGRADE_CREATURE(jsonObject);
                    break;
                case ApiProtocol.P_USER_SWAP_CREATURE:
                    P_USER_SWAP_CREATURE(jsonObject);
                    break;
                case ApiProtocol.P_USER_EQUIP_CREATURE:
                    P_USER_EQUIP_CREATURE(jsonObject);
                    break;
                case ApiProtocol.P_USER_RESET_CREATURE_LEVEL:
                    P_USER_RESET_CREATURE_LEVEL(jsonObject);
                    break;
                case ApiProtocol.P_USER_SET_FTUE_COMPLETE:
                    P_USER_SET_FTUE_COMPLETE(jsonObject);
                    break;
                // These four protocols share one handler. It receives the protocol so the
                // analytics events can be labelled pve, trophy, shop or star.
                case ApiProtocol.P_USER_GACHA_OPEN_PVE:
                case ApiProtocol.P_USER_GACHA_OPEN_TROPHY:
                case ApiProtocol.P_USER_GACHA_OPEN_IN_SLOT:
                case ApiProtocol.P_USER_GACHA_OPEN_SHOP:
                    P_USER_GACHA_OPEN(jsonObject, apiProtocol);
                    break;
                // PvP, star and FTUE chest rewards all return the same fields, so one handler
                // stores the new chest for all three.
                case ApiProtocol.P_USER_ADD_PVP_CHEST:
                case ApiProtocol.P_USER_ADD_CHEST_WITH_STAR:
                case ApiProtocol.P_USER_ADD_CHEST_WITH_FTUE:
                    P_USER_ADD_CHEST(jsonObject);
                    break;
                case ApiProtocol.P_USER_UNLOCK_CHEST:
                    P_USER_UNLOCK_CHEST(jsonObject);
                    break;
                case ApiProtocol.P_USER_BUY_ITEM:
                    P_USER_BUY_ITEM(jsonObject);
                    break;
                case ApiProtocol.P_USER_START_PVE_STAGE:
                    P_USER_START_PVE_STAGE(jsonObject);
                    break;
                case ApiProtocol.P_USER_FINISH_PVE_STAGE:
                    P_USER_FINISH_PVE_STAGE(jsonObject);
                    break;
                case ApiProtocol.P_USER_FINISH_PVP_STAGE:
                    P_USER_FINISH_PVP_STAGE(jsonObject);
                    break;
                case ApiProtocol.P_USER_COLLECT_PVE_REWARD:
                    P_USER_COLLECT_PVE_REWARD(jsonObject);
                    break;
                case ApiProtocol.P_USER_RESTORE_PVE_STAGE:
                    P_USER_RESTORE_PVE_STAGE(jsonObject);
                    break;
                case ApiProtocol.P_USER_EXCHANGE_DIAMOND_TO_GOLD:
                    P_USER_EXCHANGE_DIAMOND_TO_GOLD(jsonObject);
                    break;
                case ApiProtocol.P_USER_SET_MAX_HEART:
                    P_USER_SET_MAX_HEART(jsonObject);
                    break;
                case ApiProtocol.P_USER_CHARGE_HEART:
                    P_USER_CHARGE_HEART(jsonObject);
                    break;
                case ApiProtocol.P_USER_GET_DAILY_QUEST:
                    P_USER_GET_DAILY_QUEST(jsonObject);
                    break;
                case ApiProtocol.P_USER_SET_DAILY_QUEST_CLAIM:
                    P_USER_SET_DAILY_QUEST_CLAIM(jsonObject);
                    break;
                case ApiProtocol.P_USER_GET_ACHIEVEMENT:
                    P_USER_GET_ACHIEVEMENT(jsonObject);
                    break;
                case ApiProtocol.P_USER_SET_ACHIEVEMENT_CLAIM:
                    P_USER_SET_ACHIEVEMENT_CLAIM(jsonObject);
                    break;
                case ApiProtocol.P_USER_CHANGE_NAME:
                    P_USER_CHANGE_NAME(jsonObject);
                    break;
                case ApiProtocol.P_USER_SET_DATA:
                    P_USER_SET_DATA(jsonObject);
                    break;
                case ApiProtocol.P_USER_DROP:
                    P_USER_DROP(jsonObject);
                    break;
                case ApiProtocol.P_USER_DROP_BY_ACCOUNT_ID:
                    P_USER_DROP_BY_ACCOUNT_ID(jsonObject);
                    break;
                case ApiProtocol.P_USER_DROP_BY_DEVICE_ID:
                    P_USER_DROP_BY_DEVICE_ID(jsonObject);
                    break;
                // The IAP init reply changes no local state. Its callback still runs below.
                case ApiProtocol.P_SHOP_INIT_IAP:
                    P_DO_NOTHING(jsonObject);
                    break;
                case ApiProtocol.P_SHOP_BUY_ITEM:
                case ApiProtocol.P_SHOP_BUY_ITEM_TEST:
                    P_SHOP_BUY_ITEM(jsonObject);
                    break;
                case ApiProtocol.P_HEALTH_CHECK:
                    P_HEALTH_CHECK(jsonObject);
                    break;
                case ApiProtocol.P_ACCOUNT_GET_LOGIN_NPSN:
                    P_ACCOUNT_GET_LOGIN(jsonObject);
                    break;
                default:
                    break;
            }
        }
        else
        {
            Debug.Log("ErrNo : " + apiProtocol.ToString() + "(" + err + ")");
        }
        if (callback != null)
            callback(jsonObject);
    }

    void P_DO_NOTHING(JSONObject jsonObj)
    {
    }

    void P_HEALTH_CHECK(JSONObject jsonObj)
    {
    }

    /// <summary>
    /// Replaces the local profile with the server's copy. Owned creatures are removed before
    /// user_id is checked, so a reply without user_id leaves the creature list empty and only shows
    /// an error on the login screen. On success it fills the User, then teams and chests, then
    /// saves every part and signals "ReloadGacha".
    /// </summary>
    void P_ACCOUNT_GET_LOGIN(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;
        
        Debug.Log(info.ToString());

        _currentUser.RemoveCreatures();

        if (info.GetField("user_id") != null)
        {
            // Account
            _currentUser.AccountID = (long)info["account_id"].n;

            _currentUser.UserId = (long)info["user_id"].n;
            _currentUser.LastLoginDate = (long)info["login_date"].n;
            _currentUser.UserName = info["user_name"].str;
            _currentUser.PvpWinCnt = (int)info["pvp_win_cnt"].n;
            _currentUser.PvpLossCnt = (int)info["pvp_loss_cnt"].n;
            _currentUser.CurrentLv = (int)info["player_level"].n;
            _currentUser.CurrentExp = (int)info["creature_upgrade_cnt"].n;
            _currentUser.PvpTier = (int)info["pvp_tier"].n;
            _currentUser.PvpTierName = info["pvp_tier_name"].str;
            _currentUser.CurrentGold = (int)info["gold_cnt"].n;
            _currentUser.CurrentGem = (int)info["diamond_cnt"].n;
            _currentUser.ChestSlotCnt = (int)info["chest_slot_cnt"].n;
            _currentUser.CurrentMedal = (int)info["running_medal_cnt"].n;
            _currentUser.AccumulatedMedal = (int)info["accumulated_medal_cnt"].n;

            _currentUser.TrophyCnt1 = (int)info["trophy_cnt1"].n;
            _currentUser.TrophyCnt2 = (int)info["trophy_cnt2"].n;
            _currentUser.TrophyQuestStarttime1 = (long)info["trophy_quest_starttime1"].n;
            _currentUser.TrophyQuestStarttime2 = (long)info["trophy_quest_starttime2"].n;

            _currentUser.QrCompleted = (int)info["is_qr_completed"].n;
            _currentUser.FtueCompleted = (int)info["is_ftue_completed"].n;
            _currentUser.FtueChestCnt = (int)info["ftue_chest_cnt"].n;

            _currentUser.PvEStageNo = (int)info["pve_stage_no"].n;
            _currentUser.PvERewardCnt = (int)info["pve_reward_cnt"].n;
            _currentUser.BuyPackageNo = (int)info["buy_starterpack_no"].n;
            // PvEStageRewardNo is derived, not sent. For example, pve_reward_cnt 3 gives 30.
            _currentUser.PvEStageRewardNo = _currentUser.PvERewardCnt * 10;


            // DateTime.Parse uses the current culture. ToUniversalTime treats a string without an
            // offset as local time. TimeManager is started from this server clock before the chest
            // times below are converted with TimeManager.ToServerDate.
            DateTime serverTime = DateTime.Parse(info["server_date"].str);
            TimeManager.Init(serverTime.ToUniversalTime());

            // Win and loss streaks start at 0 on each login. The login reply does not carry them.
            _currentUser.consecutiveWin = 0;
            _currentUser.consecutiveLoss = 0;

            // Puts the quest that started earlier into slot 0. For example, starttime1 500 and
            // starttime2 300 put quest 2 in slot 0 and quest 1 in slot 1. Equal times keep quest 1
            // first.
            if (_currentUser.TrophyQuestStarttime1 <= _currentUser.TrophyQuestStarttime2)
            {
                _currentUser.hasTrophyQuests[0].From(_currentUser.TrophyCnt1, _currentUser.TrophyQuestStarttime1);
                _currentUser.hasTrophyQuests[1].From(_currentUser.TrophyCnt2, _currentUser.TrophyQuestStarttime2);
            }
            else
            {
                _currentUser.hasTrophyQuests[1].From(_currentUser.TrophyCnt1, _currentUser.TrophyQuestStarttime1);
                _currentUser.hasTrophyQuests[0].From(_currentUser.TrophyCnt2, _currentUser.TrophyQuestStarttime2);
            }

            // Persists the id and name through SecurityPlayerPrefs. P_USER_CHANGE_NAME updates the
            // name key the same way.
            SecurityPlayerPrefs.SetString("SPROUTS_USER_ID", _currentUser.UserId.ToString());
			SecurityPlayerPrefs.SetString("SPROUTS_USER_NAME", _currentUser.UserName);

            // A completed qualify round marks every stage complete. Otherwise stages are completed
            // up to the PvP win count, so 3 wins passes 3 to QualifyRound.Complete.
            if (_currentUser.QrCompleted == 1)
                QualifyRound.CompleteAll();
            else
                QualifyRound.Complete(_currentUser.PvpWinCnt);

            if (info["creatures"].IsArray)
            {
                JSONObject _creatures = info["creatures"];

                // Maps active index to creature level id, so the team is rebuilt in a_idx order
                // and not in array order. Dictionary.Add throws ArgumentException if two creatures
                // share an a_idx.
                Dictionary<int, int> teams = new Dictionary<int, int>();

                for (int i = 0; i < _creatures.list.Count; i++)
                {
                    JSONObject creature = _creatures[i];

                    // Skips null or key-less entries. Entries like these otherwise have no fields
                    // to read.
                    if (creature == null || creature.keys.Count == 0) continue;

                    int creature_level_id = (int)creature["c_lvl"].n;
                    string name = creature["name"].str;
                    int slot = (int)creature["slot"].n;
                    int cnt = (int)creature["cnt"].n;
                    int level = (int)creature["level"].n;
                    int active_idx = (int)creature["a_idx"].n;
                    _currentUser.AddCreature(name, cnt, level);
                    // Only a_idx above 0 marks a team member. A creature with a_idx 0 is owned but
                    // not on the team.
                    if (active_idx > 0) teams.Add(active_idx, creature_level_id);
                }

                // Adds team members from index 1 up to MAX_TEAM. For example, a_idx 2 on the first
                // entry and 1 on the second gives a team of the second creature then the first.
                // Indices above MAX_TEAM are never added.
                for (int i = 1; i <= Configure.MAX_TEAM; i++)
                {
                    if (teams.ContainsKey(i))
                        _currentUser.AddTeam(teams[i]);
                }
            }

            // Clears chests before reading the reply. If "chests" is null, the User ends with no
            // chests.
            _currentUser.ClearChests();
            if (info["chests"].IsNull == false)
            {
                // The reply sends several chests as an array and one chest as a plain object. Both
                // branches parse the same fields and store the chest at its chest_slot_number.
                if (info["chests"].IsArray)
                {
                    JSONObject _chests = info["chests"];

                    for (int i = 0; i < _chests.list.Count; i++)
                    {
                        JSONObject chest = _chests[i];

                        if (chest == null || chest.keys.Count == 0) continue;

                        int chest_reward_id = (int)chest["chest_reward_id"].n;
                        string name = chest["name"].str;
                        int tier_bonus = (int)chest["tier_bonus"].n;
                        int chest_slot_number = (int)chest["chest_slot_number"].n;
                        long open_request_datetime = (long)chest["open_request_datetime"].n;

                        var userchest = new UserChest();
                        // When the string time open_request_datetime2 is present, it is parsed,
                        // converted to UTC and mapped through TimeManager.ToServerDate. Otherwise
                        // the numeric open_request_datetime is used as given.
                        if (!chest["open_request_datetime2"].IsNull)
                            userchest.From(name, tier_bonus, TimeManager.ToServerDate(DateTime.Parse(chest["open_request_datetime2"].str).ToUniversalTime()));
                        else
                            userchest.From(name, tier_bonus, open_request_datetime);

                        _currentUser.HasChestList[chest_slot_number] = userchest;
                    }
                }
                else
                {
                    JSONObject chest = info["chests"];

                    int chest_reward_id = (int)chest["chest_reward_id"].n;
                    string name = chest["name"].str;
                    int tier_bonus = (int)chest["tier_bonus"].n;
                    int chest_slot_number = (int)chest["chest_slot_number"].n;
                    long open_request_datetime = (long)chest["open_request_datetime"].n;

                    var userchest = new UserChest();
                    if (!chest["open_request_datetime2"].IsNull)
                        userchest.From(name, tier_bonus, TimeManager.ToServerDate(DateTime.Parse(chest["open_request_datetime2"].str).ToUniversalTime()));
                    else
                        userchest.From(name, tier_bonus, open_request_datetime);

                    _currentUser.HasChestList[chest_slot_number] = userchest;
                }
            }

            // Persists every section just loaded. ReloadPvP runs after the saves, and
            // "ReloadGacha" is raised last so listeners read the finished profile.
            _currentUser.SaveExp();
            _currentUser.SaveCurrency();
            _currentUser.SaveMedal();
            _currentUser.SavePvPWinCount();
            _currentUser.SavePvPTier();
            _currentUser.SaveTrophyQuests();
            _currentUser.SaveFtueComplete();
            _currentUser.SaveTeam();
            _currentUser.SaveCreatures();
            _currentUser.SaveChests();
            _currentUser.SavePvE();

            _currentUser.ReloadPvP();

            UnityEventManager.TriggerEvent("ReloadGacha");
        }
        else
        {
            // Shown when the reply has no user_id. Creatures were already removed above, and
            // nothing is saved.
            LoginStage.Instance.systemMsg.text = "Something went wrong (id not found)...";
        }
    }

    void P_USER_CHANGE_NAME(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        // Only the name changes, and it is saved to SecurityPlayerPrefs under the same key the
        // login handler uses.
        _currentUser.UserName = info["user_name"].str;

        SecurityPlayerPrefs.SetString("SPROUTS_USER_NAME", _currentUser.UserName);
    }

    /// <summary>
    /// Overwrites level, currencies, medals, tier and FTUE flag from the reply, and sets Status to
    /// "S". Creatures, teams, chests and hearts are left alone. The listed sections are saved
    /// before ReloadPvP runs.
    /// </summary>
    void P_USER_SET_DATA(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        _currentUser.UserName = info["user_name"].str;
        _currentUser.CurrentLv = (int)info["player_level"].n;
        _currentUser.CurrentExp = (int)info["creature_upgrade_cnt"].n;
        _currentUser.PvpTier = (int)info["pvp_tier"].n;
        _currentUser.PvpTierName = info["pvp_tier_name"].str;
        _currentUser.CurrentGold = (int)info["gold_cnt"].n;
        _currentUser.CurrentGem = (int)info["diamond_cnt"].n;
        _currentUser.CurrentMedal = (int)info["running_medal_cnt"].n;
        _currentUser.AccumulatedMedal = (int)info["accumulated_medal_cnt"].n;
        _currentUser.FtueCompleted = (int)info["is_ftue_completed"].n;
        _currentUser.RegDate = (long)info["reg_date"].n;
        _currentUser.Status = "S";

        _currentUser.SaveExp();
        _currentUser.SaveCurrency();
        _currentUser.SaveMedal();
        _currentUser.SavePvPTier();
        _currentUser.SaveFtueComplete();

        _currentUser.ReloadPvP();
    }

    /// <summary>
    /// Returns after checking for info without changing local state. OnApiReceiver still passes the
    /// reply to the caller's callback. The two handlers that follow do the same.
    /// </summary>
    void P_USER_DROP(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;
    }

    void P_USER_DROP_BY_ACCOUNT_ID(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;
    }

    void P_USER_DROP_BY_DEVICE_ID(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;
    }

    /// <summary>
    /// Only checks for info. The team is not changed here.
    /// </summary>
    void P_USER_SET_CREATURE(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;
    }

    /// <summary>
    /// Swaps one team member. The old level id is removed before the new one is added, and the team
    /// is saved.
    /// </summary>
    void P_USER_CHOOSE_3RD_CREATURE(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        int creature_level_id_old = (int)info["creature_level_id_old"].n;
        int creature_level_id_new = (int)info["creature_level_id_new"].n;

        _currentUser.RemoveTeam(creature_level_id_old);
        _currentUser.AddTeam(creature_level_id_new);
        _currentUser.SaveTeam();
    }

    /// <summary>
    /// The reply is a list of {type, name, value} entries. Defaults come from the current gold and
    /// level, so a missing TOTAL_GOLD or PLAYER_LEVEL entry keeps the value held at entry. The
    /// gacha result fields are cleared first because level-up chest rewards fill them during the
    /// loop.
    /// </summary>
    void P_USER_UPGRADE_CREATURE(JSONObject jsonObj)
    {
        Debug.Log(jsonObj);
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        int creature_level_id = 0;
        int creature_level = 0;
        int creature_cost_card = 0;
        int creature_cost_gold = 0;
        int creature_total_cnt = 0;
        int creature_total_gold = _currentUser.CurrentGold;
        int player_level = _currentUser.CurrentLv;
        _currentUser.openGachaCreatures.Clear();
        _currentUser.openGachaGem = 0;
        _currentUser.openGachaGold = 0;
        for (int i = 0; i < info.list.Count; i++)
        {
            JSONObject item = info[i];

            // Skips null or empty entries before reading type, name and value.
            if (item == null || item.keys.Count == 0) continue;

            string type = item["type"].str;
            string name = item["name"].str;
            int value = (int)item["value"].n;
            switch(type)
            {
                case "CREATURE_LEVEL_ID":
                    creature_level_id = value;
                    break;
                case "CREATURE_LEVEL":
                    creature_level = value;
                    break;
                case "COST_CARD":
                    creature_cost_card = value;
                    break;
                case "COST_GOLD":
                    creature_cost_gold = value;
                    break;
                case "TOTAL_CARD":
                    creature_total_cnt = value;
                    break;
                case "TOTAL_GOLD":
                    creature_total_gold = value;
                    break;
                // A new player level is pushed into the analytics defaults at once, adding the key
                // if missing. It is not written to _currentUser.CurrentLv here.
                case "PLAYER_LEVEL":
                    player_level = value;
                    Dictionary<string, object> Params = NPA.NPAccount.Instance.GetMapFieldDefaultValues();

                    if (Params != null)
                    {
                        if (Params.ContainsKey("player_level"))
                            Params["player_level"] = player_level;
                        else
                            Params.Add("player_level", player_level);

                        NPA.NPAccount.Instance.SetMapFieldDefaultValues(Params);
                    }
                    break;
                // Counts of 0 or less are ignored. A positive count is recorded as a gacha result
                // and added to the owned creature.
                case "CHEST_REWARD_CREATURE":
                    if (value > 0)
                    {
                        _currentUser.openGachaCreatures.Add(new GachaCreature(name, value));
                        UserCreature userCreature = _currentUser.hasCreatures.Find(c => c.name.Equals(name));
                        // A creature still at level 1 with no cards is flagged as new before the
                        // cards are added. For example, level 1 and count 0 receiving 5 gets the
                        // flag and ends with count 5.
                        if (userCreature.level == 1 && userCreature.count == 0)
                            userCreature.SetNew(true);
                        userCreature.count += value;

                        NPA.NPAccount.Instance.ReportMapCustomEvent("econ_source",
                            new Dictionary<string, object>() { { "virtual_currency", name }
                            , { "virtual_currency_type", "soft" }
                            , { "virtual_currency_amount", value}
                            , { "virtual_currency_free_amount", value}
                            , { "virtual_currency_paid_amount", 0}
                            , { "virtual_currency_balance", userCreature.count}
                            , { "virtual_currency_free_balance", userCreature.count}
                            , { "virtual_currency_paid_balance", 0}
                            , { "source", "player_level_up" }
                            , { "action", "open_chest" }
                            , { "target", "player_level_up" }
                            });
                    }
                    break;
                case "CHEST_REWARD_GOLD":
                    if (value > 0)
                    {
                        // Assigns rather than adds, so several gold entries leave only the last
                        // amount shown as the result, while AddGold adds each one to the balance.
                        _currentUser.openGachaGold = value;
                        _currentUser.AddGold(value);

                        NPA.NPAccount.Instance.ReportMapCustomEvent("econ_source",
                            new Dictionary<string, object>() { { "virtual_currency", "gold" }
                            , { "virtual_currency_type", "soft" }
                            , { "virtual_currency_amount", value}
                            , { "virtual_currency_free_amount", value}
                            , { "virtual_currency_paid_amount", 0}
                            , { "virtual_currency_balance", _currentUser.CurrentGold}
                            , { "virtual_currency_free_balance", _currentUser.CurrentGold}
                            , { "virtual_currency_paid_balance", 0}
                            , { "source", "player_level_up" }
                            , { "action", "open_chest" }
                            , { "target", "player_level_up" }
                            });
                    }
                    break;
                case "CHEST_REWARD_GEM":
                    if (value > 0)
                    {
                        _currentUser.openGachaGem = value;
                        _currentUser.AddGem(value);
                        NPA.NPAccount.Instance.ReportMapCustomEvent("econ_source",
                            new Dictionary<string, object>() { { "virtual_currency", "gem"}
                            , { "virtual_currency_type", "hard"}
                            , { "virtual_currency_amount", value}
                            , { "virtual_currency_free_amount", value}
                            , { "virtual_currency_paid_amount", 0}
                            , { "virtual_currency_balance", _currentUser.CurrentGem}
                            , { "virtual_currency_free_balance", _currentUser.CurrentGem}
                            , { "virtual_currency_paid_balance", 0}
                            , { "source", "player_level_up" }
                            , { "action", "open_chest" }
                            , { "target", "player_level_up" }
                            });
                    }
                    break;
            }
        }
        // Sets the gold balance to TOTAL_GOLD, or to the entry balance if that entry was absent.
        // This replaces any gold AddGold added in the loop. For example, 500 gold at entry and
        // TOTAL_GOLD 400 gives 400.
        _currentUser.CurrentGold = creature_total_gold;
        // Takes the creature by the upgraded level id, raises its level, and sets its card count
        // to the server's TOTAL_CARD instead of subtracting locally. For example, 20 cards with
        // TOTAL_CARD 10 leaves 10.
        UserCreature creature = _currentUser.GetCreature(creature_level_id);
        creature.LevelUp();
        creature.count = creature_total_cnt;

        // The team, the upgraded creature and the currency are saved. Creatures credited by chest
        // rewards in the loop are changed in memory but not saved individually here.
        _currentUser.SaveTeam();
        _currentUser.SaveCreature(creature);
        _currentUser.SaveCurrency();


        // Reports two sinks for the upgrade. The first is the cards spent, with the remaining card
        // count. The second is the gold spent, with the final gold balance.
        NPA.NPAccount.Instance.ReportMapCustomEvent("econ_sink",
            new Dictionary<string, object>() { { "virtual_currency", creature.name }
                , { "virtual_currency_type", "soft" }
                , { "virtual_currency_amount", creature_cost_card }
                , { "virtual_currency_free_amount", creature_cost_card }
                , { "virtual_currency_paid_amount", 0 }
                , { "virtual_currency_balance", creature_total_cnt }
                , { "virtual_currency_free_balance", creature_total_cnt }
                , { "virtual_currency_paid_balance", 0 }
                , { "source", "creature_upgrade" }
                , { "action", "creature_upgrade" }
                , { "target", "creature_upgrade" }
                });
        NPA.NPAccount.Instance.ReportMapCustomEvent("econ_sink",
            new Dictionary<string, object>() { { "virtual_currency", creature.name }
            , { "virtual_currency_type", "soft"}
            , { "virtual_currency_amount", creature_cost_gold}
            , { "virtual_currency_free_amount", creature_cost_gold}
            , { "virtual_currency_paid_amount", 0}
            , { "virtual_currency_balance", _currentUser.CurrentGold}
            , { "virtual_currency_free_balance", _currentUser.CurrentGold}
            , { "virtual_currency_paid_balance", 0}
            , { "source", "creature_upgrade" }
            , { "action", "creature_upgrade" }
            , { "target", "creature_upgrade" }
            });
    }

    /// <summary>
    /// Saves the team as it stands in memory. The reply's content is not read.
    /// </summary>
    void P_USER_SWAP_CREATURE(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        _currentUser.SaveTeam();
    }

    /// <summary>
    /// Like the swap handler, this logs the reply and saves the in-memory team without reading the
    /// reply.
    /// </summary>
    void P_USER_EQUIP_CREATURE(JSONObject jsonObj)
    {
        Debug.Log(jsonObj);
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        _currentUser.SaveTeam();
    }

    /// <summary>
    /// Rebuilds owned creatures from the reply. A top-level user_id means a single creature object;
    /// otherwise the reply is an array. Creatures are removed first in both cases. Only the array
    /// branch saves the team and creatures.
    /// </summary>
    void P_USER_RESET_CREATURE_LEVEL(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        _currentUser.RemoveCreatures();

        if (info.GetField("user_id") != null)
        {
            int creature_level_id = (int)info["creature_level_id"].n;
            string name = info["name"].str;
            string title = info["title"].str;
            int slot_number = (int)info["slot_number"].n;
            int cnt = (int)info["creature_cnt"].n;
            int level = (int)info["level"].n;
            int active_idx = (int)info["active_idx"].n;

            _currentUser.AddCreature(name, cnt, level);
            // In the single-object form a team member is added directly, because one creature
            // needs no ordering.
            if (active_idx > 0) _currentUser.AddTeam(creature_level_id);
        }
        else
        {
            // Same ordering rule as at login: team members are added by active_idx from 1 to
            // MAX_TEAM, and a duplicate active_idx makes Dictionary.Add throw.
            Dictionary<int, int> teams = new Dictionary<int, int>();

            for (int i = 0; i < info.list.Count; i++)
            {
                JSONObject creature = info[i];

                if (creature == null || creature.keys.Count == 0) continue;

                int creature_level_id = (int)creature["creature_level_id"].n;
                string name = creature["name"].str;
                string title = creature["title"].str;
                int slot_number = (int)creature["slot_number"].n;
                int cnt = (int)creature["creature_cnt"].n;
                int level = (int)creature["level"].n;
                int active_idx = (int)creature["active_idx"].n;

                _currentUser.AddCreature(name, cnt, level);
                if (active_idx > 0) teams.Add(active_idx, creature_level_id);
            }

            for (int i = 1; i <= Configure.MAX_TEAM; i++)
            {
                if (teams.ContainsKey(i))
                    _currentUser.AddTeam(teams[i]);
            }

            _currentUser.SaveTeam();
            _currentUser.SaveCreatures();
        }
    }

    void P_USER_SET_FTUE_COMPLETE(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        // Updates the FTUE flag in memory only. SaveFtueComplete is not called here.
        _currentUser.FtueCompleted = (int)info["is_ftue_completed"].n;
    }

    /// <summary>
    /// Replaces all owned creatures with the server's list and updates the PvP win count. Then, for
    /// each of the lobby, team and creature screens that is currently open, it asks that screen to
    /// reload.
    /// </summary>
    void P_USER_UNLOCK_ALL_CREATURE(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        _currentUser.RemoveCreatures();

        if (info.GetField("user_id") != null)
        {
            _currentUser.PvpWinCnt = (int)info["pvp_win_cnt"].n;
            int creature_level_id = (int)info["creature_level_id"].n;
            string name = info["name"].str;
            string title = info["title"].str;
            int slot_number = (int)info["slot_number"].n;
            int cnt = (int)info["creature_cnt"].n;
            int level = (int)info["level"].n;
            int active_idx = (int)info["active_idx"].n;

            _currentUser.AddCreature(name, cnt, level);
            if (active_idx > 0) _currentUser.AddTeam(creature_level_id);
            _currentUser.SavePvPWinCount();
        }
        else
        {
            Dictionary<int, int> teams = new Dictionary<int, int>();

            for (int i = 0; i < info.list.Count; i++)
            {
                JSONObject creature = info[i];

                if (creature == null || creature.keys.Count == 0) continue;

                // The win count is read from the first array element on every pass. Each iteration
                // therefore writes the same value, regardless of which creature is being read.
                _currentUser.PvpWinCnt = (int)info[0]["pvp_win_cnt"].n;
                int creature_level_id = (int)creature["creature_level_id"].n;
                string name = creature["name"].str;
                string title = creature["title"].str;
                int slot_number = (int)creature["slot_number"].n;
                int cnt = (int)creature["creature_cnt"].n;
                int level = (int)creature["level"].n;
                int active_idx = (int)creature["active_idx"].n;

                _currentUser.AddCreature(name, cnt, level);
                if (active_idx > 0) teams.Add(active_idx, creature_level_id);
            }

            for (int i = 1; i <= Configure.MAX_TEAM; i++)
            {
                if (teams.ContainsKey(i))
                    _currentUser.AddTeam(teams[i]);
            }

            _currentUser.SavePvPWinCount();
            _currentUser.SaveMedal();
            _currentUser.SaveTeam();
            _currentUser.SaveCreatures();
        }

        if (LobbyStage.Instance != null)
            LobbyStage.Instance.Reload();

        if (UIMyTeam.Instance != null)
            UIMyTeam.Instance.Reload();

        if (UICreatures.Instance != null)
            UICreatures.Instance.Reload();
    }

    /// <summary>
    /// Applies chest rewards and costs. The reply is one object when it has a top-level reward_type
    /// and an array otherwise. gachaType and action label the analytics events. A protocol outside
    /// the four cases, as when P_USER_SET_ACHIEVEMENT_CLAIM calls this handler, leaves both labels
    /// null.
    /// </summary>
    void P_USER_GACHA_OPEN(JSONObject jsonObj, ApiProtocol protocol)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        string gachaType = null;
        string action = null;
        switch (protocol)
        {
            case ApiProtocol.P_USER_GACHA_OPEN_PVE:
                gachaType = "pve";
                action = "pve";
                break;
            case ApiProtocol.P_USER_GACHA_OPEN_TROPHY:
                gachaType = "trophy";
                action = "trophy";
                break;
            case ApiProtocol.P_USER_GACHA_OPEN_SHOP:
                gachaType = "shop";
                action = "purchase";
                break;
            case ApiProtocol.P_USER_GACHA_OPEN_IN_SLOT:
                gachaType = "star";
                action = "star";
                break;
        }

        // Clears the previous result before applying this one, so the gacha screen shows only the
        // rewards from this reply.
        _currentUser.openGachaCreatures.Clear();
        _currentUser.openGachaGem = 0;
        _currentUser.openGachaGold = 0;
        if (info.GetField("reward_type") != null)
        {
            string reward_type = info["reward_type"].str;
            string name = info["creature_name"].str;
            int cnt = (int)info["cnt"].n;
            switch (reward_type)
            {
                case "CREATURE":
                    _currentUser.openGachaCreatures.Add(new GachaCreature(name, cnt));
                    UserCreature uc = _currentUser.hasCreatures.Find(c => c.name.Equals(name));
                    // Same new-creature rule as the upgrade handler: the flag is set only while
                    // the creature is at level 1 with zero cards, before this reply's cards are
                    // added.
                    if (uc.level == 1 && uc.count == 0)
                        uc.SetNew(true);
                    uc.count += cnt;
                    NPA.NPAccount.Instance.ReportMapCustomEvent("econ_source",
                        new Dictionary<string, object>() { { "virtual_currency", name }
                        , { "virtual_currency_type", "soft" }
                        , { "virtual_currency_amount", cnt}
                        , { "virtual_currency_free_amount", cnt}
                        , { "virtual_currency_paid_amount", 0}
                        , { "virtual_currency_balance", uc.count}
                        , { "virtual_currency_free_balance", uc.count}
                        , { "virtual_currency_paid_balance", 0}
                        , { "source", gachaType }
                        , { "action", "open_chest" }
                        , { "target", gachaType }
                        });
                    break;
                case "GOLD":
                    _currentUser.openGachaGold = cnt;
                    _currentUser.AddGold(cnt);
                    NPA.NPAccount.Instance.ReportMapCustomEvent("econ_source",
                        new Dictionary<string, object>() { { "virtual_currency", "gold" }
                        , { "virtual_currency_type", "soft" }
                        , { "virtual_currency_amount", cnt}
                        , { "virtual_currency_free_amount", cnt}
                        , { "virtual_currency_paid_amount", 0}
                        , { "virtual_currency_balance", _currentUser.CurrentGold}
                        , { "virtual_currency_free_balance", _currentUser.CurrentGold}
                        , { "virtual_currency_paid_balance", 0}
                        , { "source", gachaType }
                        , { "action", "open_chest" }
                        , { "target", gachaType }
                        });
                    break;
                case "GEM":
                    _currentUser.openGachaGem = cnt;
                    _currentUser.AddGem(cnt);
                    NPA.NPAccount.Instance.ReportMapCustomEvent("econ_source",
                    new Dictionary<string, object>() { { "virtual_currency", "gem" }
                        , { "virtual_currency_type", "hard" }
                        , { "virtual_currency_amount", cnt}
                        , { "virtual_currency_free_amount", cnt}
                        , { "virtual_currency_paid_amount", 0}
                        , { "virtual_currency_balance", _currentUser.CurrentGem}
                        , { "virtual_currency_free_balance", _currentUser.CurrentGem}
                        , { "virtual_currency_paid_balance", 0}
                        , { "source", gachaType }
                        , { "action", "open_chest" }
                        , { "target", gachaType }
                        });
                    break;
                // A COST entry spends diamonds or gold when cnt is positive, and each sink event's
                // source becomes "speedup" for star chests. For example, opening in slot for 12
                // diamonds reports "speedup", and a shop chest for 12 reports "purchase". The
                // Adjust event after the if-else is tracked for every COST entry, including one
                // with a zero count.
                case "COST":
                    if (name == "DIAMOND" && cnt > 0)
                    {
                        _currentUser.UseGem(cnt);
                        NPA.NPAccount.Instance.ReportMapCustomEvent("econ_sink",
                            new Dictionary<string, object>() { { "virtual_currency", "gem" }
                            , { "virtual_currency_type", "hard" }
                            , { "virtual_currency_amount", cnt}
                            , { "virtual_currency_free_amount", cnt}
                            , { "virtual_currency_paid_amount", 0}
                            , { "virtual_currency_balance", _currentUser.CurrentGem}
                            , { "virtual_currency_free_balance", _currentUser.CurrentGem}
                            , { "virtual_currency_paid_balance", 0}
                            , { "source", gachaType == "star" && cnt > 0 ? "speedup" : action }
                            , { "action", "open_chest" }
                            , { "target", gachaType }
                            });

                        Adjust.trackEvent(new AdjustEvent("tl4kzh"));
                    }
                    else if (name == "GOLD" && cnt > 0)
                    {
                        _currentUser.UseGold(cnt);
                        NPA.NPAccount.Instance.ReportMapCustomEvent("econ_sink",
                            new Dictionary<string, object>() { { "virtual_currency", "gold" }
                            , { "virtual_currency_type", "soft" }
                            , { "virtual_currency_amount", cnt}
                            , { "virtual_currency_free_amount", cnt}
                            , { "virtual_currency_paid_amount", 0}
                            , { "virtual_currency_balance", _currentUser.CurrentGold}
                            , { "virtual_currency_free_balance", _currentUser.CurrentGold}
                            , { "virtual_currency_paid_balance", 0}
                            , { "source", gachaType == "star" && cnt > 0 ? "speedup" : action }
                            , { "action", "open_chest" }
                            , { "target", gachaType }
                            });
                    }
                    Adjust.trackEvent(new AdjustEvent("9r5awy"));
                    break;
            }
        }
        else
        {
            // The array form walks the entries one by one. It applies the same reward and cost
            // rules as the single-object branch above and skips null or key-less items.
            for (int i = 0; i < info.list.Count; i++)
            {
                // push item info
                JSONObject item = info[i];

                if (item == null || item.keys.Count == 0) continue;

                string reward_type = item["reward_type"].str;
                string name = item["creature_name"].str;
                int cnt = (int)item["cnt"].n;
                switch (reward_type)
                {
                    case "CREATURE":
                        _currentUser.openGachaCreatures.Add(new GachaCreature(name, cnt));
                        UserCreature uc = _currentUser.hasCreatures.Find(c => c.name.Equals(name));
                        if (uc.level == 1 && uc.count == 0)
                            uc.SetNew(true);
                        uc.count += cnt;
                        NPA.NPAccount.Instance.ReportMapCustomEvent("econ_source",
                            new Dictionary<string, object>() { { "virtual_currency", name }
                            , { "virtual_currency_type", "soft" }
                            , { "virtual_currency_amount", cnt }
                            , { "virtual_currency_free_amount", cnt }
                            , { "virtual_currency_paid_amount", 0 }
                            , { "virtual_currency_balance", uc.count }
                            , { "virtual_currency_free_balance", uc.count }
                            , { "virtual_currency_paid_balance", 0 }
                            , { "source", gachaType }
                            , { "action", "open_chest" }
                            , { "target", gachaType }
                            });
                        break;
                    case "GOLD":
                        // Assignment keeps only the last GOLD entry as the displayed result. For
                        // example, entries of 50 and 30 show 30 while the balance grows by 80.
                        _currentUser.openGachaGold = cnt;
                        _currentUser.AddGold(cnt);
                        NPA.NPAccount.Instance.ReportMapCustomEvent("econ_source",
                            new Dictionary<string, object>() { { "virtual_currency", "gold" }
                            , { "virtual_currency_type", "soft" }
                            , { "virtual_currency_amount", cnt }
                            , { "virtual_currency_free_amount", cnt }
                            , { "virtual_currency_paid_amount", 0 }
                            , { "virtual_currency_balance", _currentUser.CurrentGold }
                            , { "virtual_currency_free_balance", _currentUser.CurrentGold }
                            , { "virtual_currency_paid_balance", 0 }
                            , { "source", gachaType }
                            , { "action", "open_chest" }
                            , { "target", gachaType }
                            });
                        break;
                    case "GEM":
                        _currentUser.openGachaGem = cnt;
                        _currentUser.AddGem(cnt);
                        NPA.NPAccount.Instance.ReportMapCustomEvent("econ_source",
                        new Dictionary<string, object>() { { "virtual_currency", "gem" }
                            , { "virtual_currency_type", "hard" }
                            , { "virtual_currency_amount", cnt }
                            , { "virtual_currency_free_amount", cnt }
                            , { "virtual_currency_paid_amount", 0 }
                            , { "virtual_currency_balance", _currentUser.CurrentGem }
                            , { "virtual_currency_free_balance", _currentUser.CurrentGem }
                            , { "virtual_currency_paid_balance", 0 }
                            , { "source", gachaType }
                            , { "action", "open_chest" }
                            , { "target", gachaType }
                            });
                        break;
                    case "COST":
                        if (name == "DIAMOND" && cnt > 0)
                        {
                            _currentUser.UseGem(cnt);
                            NPA.NPAccount.Instance.ReportMapCustomEvent("econ_sink",
                                new Dictionary<string, object>() { { "virtual_currency", "gem" }
                                , { "virtual_currency_type", "hard" }
                                , { "virtual_currency_amount", cnt}
                                , { "virtual_currency_free_amount", cnt}
                                , { "virtual_currency_paid_amount", 0}
                                , { "virtual_currency_balance", _currentUser.CurrentGem}
                                , { "virtual_currency_free_balance", _currentUser.CurrentGem}
                                , { "virtual_currency_paid_balance", 0}
                                , { "source", gachaType == "star" && cnt > 0 ? "speedup" : action }
                                , { "action", "open_chest" }
                                , { "target", gachaType }
                                });
                            Adjust.trackEvent(new AdjustEvent("tl4kzh"));
                        }
                        else if (name == "GOLD" && cnt > 0)
                        {
                            _currentUser.UseGold(cnt);
                            NPA.NPAccount.Instance.ReportMapCustomEvent("econ_sink",
                                new Dictionary<string, object>() { { "virtual_currency", "gold" }
                                , { "virtual_currency_type", "soft" }
                                , { "virtual_currency_amount", cnt}
                                , { "virtual_currency_free_amount", cnt}
                                , { "virtual_currency_paid_amount", 0}
                                , { "virtual_currency_balance", _currentUser.CurrentGem}
                                , { "virtual_currency_free_balance", _currentUser.CurrentGem}
                                , { "virtual_currency_paid_balance", 0}
                                , { "source", gachaType == "star" && cnt > 0 ? "speedup" : action }
                                , { "action", "open_chest" }
                                , { "target", gachaType }
                                });
                        }
                        Adjust.trackEvent(new AdjustEvent("9r5awy"));
                        break;
                }
            }
        }

        // "ReloadGacha" is raised after all entries are applied, and the open team and creature
        // screens reload to show the new counts.
        UnityEventManager.TriggerEvent("ReloadGacha");

        if (UIMyTeam.Instance != null)
            UIMyTeam.Instance.Reload();
        
        if(UICreatures.Instance != null)
            UICreatures.Instance.Reload();
    }

    /// <summary>
    /// Stores the new chest's name, tier bonus and slot in the static fields, and updates the FTUE
    /// flag and FTUE chest count. Callers read the new chest through NewChestName, NewTierBonus and
    /// NewChestSlotNumber.
    /// </summary>
    void P_USER_ADD_CHEST(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        _newChestName = info["chest_name"].str;
        _newTierBonus = (int)info["tier_bonus"].n;
        _newChestSlotNumber = (int)info["chest_slot_number"].n;

        _currentUser.FtueCompleted = (int)info["is_ftue_completed"].n;
        _currentUser.FtueChestCnt = (int)info["ftue_chest_cnt"].n;

        int chest_order = (int)info["chest_order"].n;
        int chest_order_cycle_cnt = (int)info["chest_order_cycle_cnt"].n;
    }

    void P_USER_UNLOCK_CHEST(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        long open_request_datetime = (long)info["open_request_datetime"].n;
    }

    /// <summary>
    /// Replaces the local heart count with the server's count after the stage starts. HeartUseSeq
    /// is emptied, and the heart is saved.
    /// </summary>
    void P_USER_START_PVE_STAGE(JSONObject jsonObj)
    {
        Debug.Log(jsonObj);

        JSONObject info = jsonObj["info"];
        if (info == null) return;

        _currentUser.Heart = (int)info["heart_cnt"].n;
        _currentUser.HeartUseSeq.Clear();
        _currentUser.SaveHeart();
    }

    /// <summary>
    /// Sets gold, gems and hearts to the server's absolute values. A reward creature is added only
    /// when its count is positive. Exp, currency and heart are saved; the creature list is not
    /// saved here.
    /// </summary>
    void P_USER_FINISH_PVE_STAGE(JSONObject jsonObj)
    {
        Debug.Log(jsonObj);
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        _currentUser.CurrentGold = (int)info["gold_cnt"].n;
        _currentUser.CurrentGem = (int)info["diamond_cnt"].n;
        _currentUser.Heart = (int)info["heart_cnt"].n;
        _currentUser.HeartUseSeq.Clear();

        int reward_creature_cnt = (int)info["reward_creature_cnt"].n;
        string reward_creature_name = info["reward_creature_name"].str;
        if(reward_creature_cnt>0)
            _currentUser.AddCreature(reward_creature_name, reward_creature_cnt);

        _currentUser.SaveExp();
        _currentUser.SaveCurrency();
        _currentUser.SaveHeart();
    }

    /// <summary>
    /// Applies the reward first and the cost second, and each is reported as its own analytics
    /// event. Types not listed in either switch change nothing.
    /// </summary>
    void P_USER_BUY_ITEM(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        string reward_type = info["reward_type"].str;
        int reward_value = (int)info["reward_value"].n;
        string cost_type = info["cost_type"].str;
        int cost_value = (int)info["cost_value"].n;
        switch (reward_type)
        {
            case "GOLD":
                _currentUser.AddGold(reward_value);

                NPA.NPAccount.Instance.ReportMapCustomEvent("econ_source",
                            new Dictionary<string, object>() { { "virtual_currency", "gold" }
                            , { "virtual_currency_type", "soft" }
                            , { "virtual_currency_amount", reward_value }
                            , { "virtual_currency_free_amount", reward_value }
                            , { "virtual_currency_paid_amount", 0 }
                            , { "virtual_currency_balance", _currentUser.CurrentGold }
                            , { "virtual_currency_free_balance", _currentUser.CurrentGold }
                            , { "virtual_currency_paid_balance", 0 }
                            , { "source", "shop" }
                            , { "action", "purchase_gold" }
                            , { "target", "purchase_gold" }
                            });
                break;
            case "DIAMOND":
                _currentUser.AddGem(reward_value);

                NPA.NPAccount.Instance.ReportMapCustomEvent("econ_source",
                            new Dictionary<string, object>() { { "virtual_currency", "gem" }
                            , { "virtual_currency_type", "hard" }
                            , { "virtual_currency_amount", reward_value }
                            , { "virtual_currency_free_amount", reward_value }
                            , { "virtual_currency_paid_amount", 0 }
                            , { "virtual_currency_balance", _currentUser.CurrentGem }
                            , { "virtual_currency_free_balance", _currentUser.CurrentGem }
                            , { "virtual_currency_paid_balance", 0 }
                            , { "source", "shop" }
                            , { "action", "purchase_gem" }
                            , { "target", "purchase_gem" }
                            });
                break;
            // Hearts are set, not added. For example, reward_value 5 leaves Heart at 5 whatever it
            // was before. The charge time comes from c_dttm through TimeManager.ToServerDate, so
            // recovery restarts from the server's time.
            case "HEART":
                DateTime chargeTime = DateTime.Parse(info["c_dttm"].str).ToUniversalTime();
                _currentUser.Heart = reward_value;
                _currentUser.LastHeartChargeTime = TimeManager.ToServerDate(chargeTime);
                _currentUser.HeartUseSeq.Clear();
                _currentUser.SaveHeart();
                break;
        }

        switch (cost_type)
        {
            case "GOLD":
                _currentUser.UseGold(cost_value);

                NPA.NPAccount.Instance.ReportMapCustomEvent("econ_sink",
                            new Dictionary<string, object>() { { "virtual_currency", "gold" }
                            , { "virtual_currency_type", "soft" }
                            , { "virtual_currency_amount", cost_value }
                            , { "virtual_currency_free_amount", cost_value }
                            , { "virtual_currency_paid_amount", 0 }
                            , { "virtual_currency_balance", _currentUser.CurrentGold }
                            , { "virtual_currency_free_balance", _currentUser.CurrentGold }
                            , { "virtual_currency_paid_balance", 0 }
                            , { "source", "shop" }
                            , { "action", "purchase_TBD" }
                            , { "target", "purchase_TBD" }
                            });
                break;
            case "DIAMOND":
                _currentUser.UseGem(cost_value);

                NPA.NPAccount.Instance.ReportMapCustomEvent("econ_sink",
                            new Dictionary<string, object>() { { "virtual_currency", "gem" }
                            , { "virtual_currency_type", "hard" }
                            , { "virtual_currency_amount", cost_value }
                            , { "virtual_currency_free_amount", cost_value }
                            , { "virtual_currency_paid_amount", 0 }
                            , { "virtual_currency_balance", _currentUser.CurrentGem }
                            , { "virtual_currency_free_balance", _currentUser.CurrentGem }
                            , { "virtual_currency_paid_balance", 0 }
                            , { "source", "shop" }
                            , { "action", "purchase_gold" }
                            , { "target", "purchase_gold" }
                            });
                Adjust.trackEvent(new AdjustEvent("tl4kzh"));
                break;
        }

        // Refreshes the gacha listeners and the top currency bar. Only a gold reward also plays
        // the gold collection effect, with the reward amount.
        UnityEventManager.TriggerEvent("ReloadGacha");
        UITopCurrency.Reload();

        if (reward_type.Equals("GOLD"))
            UICollectCurrency.Instance.AddGold(reward_value);
    }

    /// <summary>
    /// Works out the reward deltas before overwriting the balances. Gold counts only when it rose,
    /// and medals whenever they changed, so the delta can be negative. For example, gold 300 to 350
    /// sets AddGolds to 50, and medals 40 to 35 sets AddMedals to -5.
    /// </summary>
    void P_USER_FINISH_PVP_STAGE(JSONObject jsonObj)
    {
        Debug.Log(jsonObj);

        JSONObject info = jsonObj["info"];
        if (info == null) return;

        _currentUser.UserName = info["user_name"].str;
        _currentUser.PvpWinCnt = (int)info["pvp_win_cnt"].n;
        _currentUser.PvpLossCnt = (int)info["pvp_loss_cnt"].n;
        _currentUser.PvpTier = (int)info["pvp_tier"].n;
        _currentUser.PvpTierName = info["pvp_tier_name"].str;
        int gold_cnt = (int)info["gold_cnt"].n;
        if (gold_cnt > _currentUser.CurrentGold)
            UICollectPvP.AddGolds = gold_cnt - _currentUser.CurrentGold;
        _currentUser.CurrentGold = gold_cnt;
        _currentUser.CurrentGem = (int)info["diamond_cnt"].n;
        _currentUser.ChestSlotCnt = (int)info["chest_slot_cnt"].n;
        int running_medal_cnt = (int)info["running_medal_cnt"].n;
        if(running_medal_cnt != _currentUser.CurrentMedal)
            UICollectPvP.AddMedals = running_medal_cnt - _currentUser.CurrentMedal;
        _currentUser.CurrentMedal = running_medal_cnt;
        _currentUser.AccumulatedMedal = (int)info["accumulated_medal_cnt"].n;
        _currentUser.QrCompleted = (int)info["is_qr_completed"].n;
        // Same qualify-round rule as at login, applied with the new win count from this result.
        if (_currentUser.QrCompleted == 1)
            QualifyRound.CompleteAll();
        else
            QualifyRound.Complete(_currentUser.PvpWinCnt);

        _currentUser.SaveExp();
        _currentUser.SaveCurrency();
        _currentUser.SaveMedal();
        _currentUser.SavePvPWinCount();
        _currentUser.SavePvPTier();

        _currentUser.ReloadPvP();
    }
    /// <summary>
    /// Sets gold to the server balance. The econ event reports a fixed amount of 20 and the stage
    /// as its target. For example, stage_number 7 becomes "pve_stage_7".
    /// </summary>
    void P_USER_COLLECT_PVE_REWARD(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        int stageNum = (int)info["stage_number"].n;
        _currentUser.CurrentGold = (int)info["gold_cnt"].n;
        _currentUser.SaveCurrency();

        NPA.NPAccount.Instance.ReportMapCustomEvent("econ_source",
                    new Dictionary<string, object>() { { "virtual_currency", "gold" }
                            , { "virtual_currency_type", "soft" }
                            , { "virtual_currency_amount", 20}
                            , { "virtual_currency_free_amount", 20}
                            , { "virtual_currency_paid_amount", 0}
                            , { "virtual_currency_balance", _currentUser.CurrentGold}
                            , { "virtual_currency_free_balance", _currentUser.CurrentGold}
                            , { "virtual_currency_paid_balance", 0}
                            , { "source", "pve"}
                            , { "action", "stage_collect"}
                            , { "target", "pve_stage_" + stageNum}
                            , { "target_category", "pve"}
                    });
        UnityEventManager.TriggerEvent("ReloadGacha");
        UITopCurrency.Reload();
    }

    /// <summary>
    /// Takes the heart count from the reply, empties HeartUseSeq and saves. The heart charge time
    /// is not changed here.
    /// </summary>
    void P_USER_RESTORE_PVE_STAGE(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        int heart_cnt = (int)info["heart_cnt"].n;
        _currentUser.Heart = heart_cnt;
        _currentUser.HeartUseSeq.Clear();
        _currentUser.SaveHeart();
    }

    /// <summary>
    /// Balances come from gold_cnt and diamond_cnt as absolute values. The reported source and sink
    /// amounts come from added_gold_cnt and used_diamond_cnt.
    /// </summary>
    void P_USER_EXCHANGE_DIAMOND_TO_GOLD(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        _currentUser.CurrentGold = (int)info["gold_cnt"].n;
        _currentUser.CurrentGem = (int)info["diamond_cnt"].n;
        int gold = (int)info["added_gold_cnt"].n;
        int diamond = (int)info["used_diamond_cnt"].n;

        _currentUser.SaveCurrency();

        NPA.NPAccount.Instance.ReportMapCustomEvent("econ_source",
                    new Dictionary<string, object>() { { "virtual_currency", "gold"}
                            , { "virtual_currency_type", "soft"}
                            , { "virtual_currency_amount", gold}
                            , { "virtual_currency_free_amount", gold}
                            , { "virtual_currency_paid_amount", 0}
                            , { "virtual_currency_balance", _currentUser.CurrentGold}
                            , { "virtual_currency_free_balance", _currentUser.CurrentGold}
                            , { "virtual_currency_paid_balance", 0}
                            , { "source", "purchase_exchange"}
                            , { "action", "creature_upgrade"}
                            , { "target", "creatureupgrade" }
                    });

        NPA.NPAccount.Instance.ReportMapCustomEvent("econ_sink",
                    new Dictionary<string, object>() { { "virtual_currency", "gem"}
                            , { "virtual_currency_type", "hard"}
                            , { "virtual_currency_amount", diamond}
                            , { "virtual_currency_free_amount", diamond}
                            , { "virtual_currency_paid_amount", 0}
                            , { "virtual_currency_balance", _currentUser.CurrentGem}
                            , { "virtual_currency_free_balance", _currentUser.CurrentGem}
                            , { "virtual_currency_paid_balance", 0}
                            , { "source", "purchase_exchange"}
                            , { "action", "creature_upgrade"}
                            , { "target", "creatureupgrade" }
                    });

        Adjust.trackEvent(new AdjustEvent("tl4kzh"));

        UnityEventManager.TriggerEvent("ReloadGacha");
        UITopCurrency.Reload();
    }

    /// <summary>
    /// Like P_USER_CHARGE_HEART below, this takes the heart count and the c_dttm charge time from
    /// the server, clears the use sequence and saves.
    /// </summary>
    void P_USER_SET_MAX_HEART(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        int heart_cnt = (int)info["heart_cnt"].n;
        DateTime chargeTime = DateTime.Parse(info["c_dttm"].str).ToUniversalTime();
        _currentUser.Heart = heart_cnt;
        _currentUser.LastHeartChargeTime = TimeManager.ToServerDate(chargeTime);
        _currentUser.HeartUseSeq.Clear();
        _currentUser.SaveHeart();
    }

    /// <summary>
    /// The server's c_dttm becomes LastHeartChargeTime, so the next RequestLogin computes recovery
    /// from the server's charge moment, not the client's.
    /// </summary>
    void P_USER_CHARGE_HEART(JSONObject jsonObj)
    {
        Debug.Log(jsonObj);

        JSONObject info = jsonObj["info"];
        if (info == null) return;

        int heart_cnt = (int)info["heart_cnt"].n;
        DateTime chargeTime = DateTime.Parse(info["c_dttm"].str).ToUniversalTime();
        _currentUser.Heart = heart_cnt;
        _currentUser.LastHeartChargeTime = TimeManager.ToServerDate(chargeTime);
        _currentUser.HeartUseSeq.Clear();
        _currentUser.SaveHeart();
    }

    /// <summary>
    /// A top-level q_id means one quest object; otherwise the reply is an array. The first pass
    /// collects map ids so SetNewDailyQuest receives the full list before each quest is added.
    /// q_dttm is parsed without ToUniversalTime before TimeManager.ToServerDate.
    /// </summary>
    void P_USER_GET_DAILY_QUEST(JSONObject jsonObj)
    {
        Debug.Log(jsonObj);

        JSONObject info = jsonObj["info"];
        if (info == null) return;

        List<int> maps = new List<int>();

        if (info.GetField("q_id") != null)
        {
            int map_id = (int)info["map_id"].n;
            maps.Add(map_id);
        }
        else
        {
            for (int i = 0; i < info.list.Count; i++)
            {
                JSONObject quest = info[i];

                if (quest == null || quest.keys.Count == 0) continue;

                int map_id = (int)quest["map_id"].n;
                maps.Add(map_id);
            }
        }

        QuestManager.Instance.SetNewDailyQuest(maps);

        if (info.GetField("q_id") != null)
        {
            int map_id = (int)info["map_id"].n;
            int q_id = (int)info["q_id"].n;
            DateTime questDate = DateTime.Parse(info["q_dttm"].str);
            QuestManager.Instance.AddDailyQuest(q_id, map_id, TimeManager.ToServerDate(questDate));
        }
        else
        {
            for (int i = 0; i < info.list.Count; i++)
            {
                JSONObject quest = info[i];

                if (quest == null || quest.keys.Count == 0) continue;

                int map_id = (int)quest["map_id"].n;
                int q_id = (int)quest["q_id"].n;
                DateTime questDate = DateTime.Parse(quest["q_dttm"].str);
                QuestManager.Instance.AddDailyQuest(q_id, map_id, TimeManager.ToServerDate(questDate));
            }
        }
    }

    /// <summary>
    /// Gold takes precedence. With reward_gold_cnt 100 and reward_gem_cnt 5, only the 100 gold is
    /// added. Gems are applied only when there is no gold. The matching UICollectQuest amount is
    /// set for the collection effect.
    /// </summary>
    void P_USER_SET_DAILY_QUEST_CLAIM(JSONObject jsonObj)
    {
        Debug.Log(jsonObj);

        JSONObject info = jsonObj["info"];
        if (info == null) return;

        int reward_gold_cnt = (int)info["reward_gold_cnt"].n;
        int reward_gem_cnt = (int)info["reward_gem_cnt"].n;
        if (reward_gold_cnt > 0)
        {
            _currentUser.AddGold(reward_gold_cnt);
            UICollectQuest.AddGolds = reward_gold_cnt;
        }
        else if (reward_gem_cnt > 0)
        {
            _currentUser.AddGem(reward_gem_cnt);
            UICollectQuest.AddGems = reward_gem_cnt;
        }
    }

    /// <summary>
    /// Logs the reply and checks for info. It changes no local state.
    /// </summary>
    void P_USER_GET_ACHIEVEMENT(JSONObject jsonObj)
    {
        Debug.Log(jsonObj);

        JSONObject info = jsonObj["info"];
        if (info == null) return;
    }

    /// <summary>
    /// An achievement claim uses the chest-reward handler with its own protocol. That protocol has
    /// no case in the label switch, so source and target are null in its events.
    /// </summary>
    void P_USER_SET_ACHIEVEMENT_CLAIM(JSONObject jsonObj)
    {
        P_USER_GACHA_OPEN(jsonObj, ApiProtocol.P_USER_SET_ACHIEVEMENT_CLAIM);
    }

    /// <summary>
    /// Handles a verified store purchase. DIAMOND adds reward_gem. CHEST adds gems, gold and one
    /// creature, shows the chest, and advances the starter pack number. Analytics and Adjust
    /// revenue are sent only when ToyManager knows the product id.
    /// </summary>
    void P_SHOP_BUY_ITEM(JSONObject jsonObj)
    {
        JSONObject info = jsonObj["info"];
        if (info == null) return;

        string product_id = info["product_id"].str;
        string order_id = info["order_id"].str;
        float price = (float)info["price"].n;
        string verified_yn = info["verified_yn"].str;
        string shop_code = info["shop_code"].str;

        string reward_type = info["reward_type"].str;
        int reward_value = 0;
        switch (reward_type)
        {
            case "DIAMOND":
                reward_value = (int)info["reward_gem"].n;
                _currentUser.AddGem(reward_value);

                NPA.NPAccount.Instance.ReportMapCustomEvent("econ_source",
                            new Dictionary<string, object>() { { "virtual_currency", "gem" }
                            , { "virtual_currency_type", "hard" }
                            , { "virtual_currency_amount", reward_value }
                            , { "virtual_currency_free_amount", reward_value }
                            , { "virtual_currency_paid_amount", 0 }
                            , { "virtual_currency_balance", _currentUser.CurrentGem }
                            , { "virtual_currency_free_balance", _currentUser.CurrentGem }
                            , { "virtual_currency_paid_balance", 0 }
                            , { "source", "shop" }
                            , { "action", "IAP" }
                            , { "target", product_id }
                            });
                break;
            case "CHEST":
                _currentUser.openGachaCreatures.Clear();
                _currentUser.openGachaGem = 0;
                _currentUser.openGachaGold = 0;
                // For a chest, reward_value holds the gem amount. The purchase event below reports
                // it as the quantity of gems bought.
                reward_value = (int)info["reward_gem"].n;
                int reward_value2 = (int)info["reward_gold"].n;
                string reward_creature = info["reward_creature_name"].str;
                int reward_creature_cnt = (int)info["reward_creature_cnt"].n;
                int buy_starterpack_no = (int)info["buy_starterpack_no"].n;
                _currentUser.openGachaCreatures.Add(new GachaCreature(reward_creature, reward_creature_cnt));
                UserCreature uc = _currentUser.hasCreatures.Find(c => c.name.Equals(reward_creature));
                if (uc.level == 1 && uc.count == 0)
                    uc.SetNew(true);
                uc.count += reward_creature_cnt;
                _currentUser.openGachaGold = reward_value2;
                _currentUser.AddGold(reward_value2);
                _currentUser.openGachaGem = reward_value;
                _currentUser.AddGem(reward_value);

                NPA.NPAccount.Instance.ReportMapCustomEvent("econ_source",
                    new Dictionary<string, object>() { { "virtual_currency", "gem" }
                            , { "virtual_currency_type", "hard" }
                            , { "virtual_currency_amount", reward_value }
                            , { "virtual_currency_free_amount", reward_value }
                            , { "virtual_currency_paid_amount", 0 }
                            , { "virtual_currency_balance", _currentUser.CurrentGem }
                            , { "virtual_currency_free_balance", _currentUser.CurrentGem }
                            , { "virtual_currency_paid_balance", 0 }
                            , { "source", "shop" }
                            , { "action", "IAP" }
                            , { "target", product_id }
                            });
                NPA.NPAccount.Instance.ReportMapCustomEvent("econ_source",
                    new Dictionary<string, object>() { { "virtual_currency", "gold"}
                            , { "virtual_currency_type", "soft"}
                            , { "virtual_currency_amount", reward_value2}
                            , { "virtual_currency_free_amount", reward_value2}
                            , { "virtual_currency_paid_amount", 0}
                            , { "virtual_currency_balance", _currentUser.CurrentGold}
                            , { "virtual_currency_free_balance", _currentUser.CurrentGold}
                            , { "virtual_currency_paid_balance", 0}
                            , { "source", "shop" }
                            , { "action", "IAP" }
                            , { "target", product_id }
                            });
                // Shows the chest of PackageData.Current before BuyPackageNo is updated and
                // PackageData.Reload runs, so it displays the package the player just bought.
                GachaStage.Show(PackageData.Current.chest);
                CurrentUser.BuyPackageNo = buy_starterpack_no;
                CurrentUser.SavePackagNo();
                PackageData.Reload();
                break;
        }

        if (ToyManager.Instance.inappProducts.ContainsKey(product_id))
        {
            string displayed_price = ToyManager.Instance.inappProducts[product_id].localizedPrice;
            string price_locale = ToyManager.Instance.inappProducts[product_id].priceCurrencyCode;
            // Divides the store price amount by 1,000,000 and rounds to two places, with halves
            // away from zero. For example, 4990000 gives 4.99 and 2995000 gives 3.00. This value
            // feeds the purchase event, Adjust revenue and the Fabric Answers purchase log.
            float price_amount = (float)Math.Round((decimal)ToyManager.Instance.inappProducts[product_id].priceAmount / 1000000m, 2, MidpointRounding.AwayFromZero);

            NPA.NPAccount.Instance.ReportMapCustomEvent("purchase",
                new Dictionary<string, object>() { { "displayed_price", displayed_price }
                        , { "price_locale", price_locale }
                        , { "price", price_amount}
                        , { "iap_sku", product_id}
                        , { "receipt_id", order_id}
                        , { "store_id", shop_code}
                        , { "payment_type", "currency"}
                        , { "item_purchased", "gem"}
                        , { "quantity_purchased", reward_value}
                        , { "current_balance", _currentUser.CurrentGem}
                });
            Adjust.trackEvent(new AdjustEvent("yjcsru"));
            // The revenue event carries the rounded price in the store's currency code. The order
            // id is its transaction id, which ties the event to this receipt.
            AdjustEvent adjustEvent = new AdjustEvent("n6uc5b");
            adjustEvent.setRevenue(price_amount, price_locale);
            adjustEvent.transactionId = order_id;
            Adjust.trackEvent(adjustEvent);

            // The item name is built from the gem count. For example, 100 gems gives "gem_100".
            Fabric.Answers.Answers.LogPurchase((decimal)price_amount, price_locale, true, "gem_"+reward_value, "hard_currency", product_id);
        }

        UnityEventManager.TriggerEvent("ReloadGacha");
        UITopCurrency.Reload();

        // Only a DIAMOND purchase plays the gem collection effect. A CHEST purchase shows its
        // rewards through GachaStage instead.
        if (reward_type.Equals("DIAMOND"))
            UICollectCurrency.Instance.AddGem(reward_value);
    }
}
