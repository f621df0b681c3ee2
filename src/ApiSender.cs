/*
 * Builds requests for the game's HTTP API, posts them to one PHP endpoint and returns results
 * through OnApiCallBack delegates. Each public P_ method writes its arguments as a comma-separated
 * list into the shared info builder, most with the current user's id first, and hands that string
 * to SendData with a protocol number. SendData looks up the protocol's entry in Checker and
 * answers at once with ERR_NETWORK when offline. Otherwise it wraps the arguments in a cmd/info
 * JSON envelope and starts the SendTo coroutine. SendTo posts the envelope, enforces the timeout
 * and passes the reply to DoRecieve, which forwards accepted responses to the receiver bound to
 * AccountManager at construction.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System;
using System.Collections.Generic;

public class ApiSender : Singleton<ApiSender>
{
    /// <summary>
    /// Measured in unscaled seconds by the SendTo polling loop, which abandons the request once
    /// this much time has passed; at 60 frames per second that is roughly 900 polled frames.
    /// </summary>
    public const float CONNECT_TIMEOUT = 15f;               // 접속 타임아웃

    /// <summary>
    /// Set once in the private constructor; DoRecieve hands each accepted response, together with
    /// the caller's callback, to this delegate instead of invoking the callback itself.
    /// </summary>
    private OnAPIreceiver _netReceiver;
    /// <summary>
    /// Built eagerly, so every ApiProtocol value already has an entry before the first request is
    /// sent.
    /// </summary>
    public ProtocolChecker Checker = new ProtocolChecker();

    /// <summary>
    /// 프로토콜 체커, 검색 속도를 위해 미리 선언
    /// </summary>
    public class ProtocolChecker
    {
        /// <summary>
        /// Consulted only on the non-duplicate path of SendData: while it is false, a new request
        /// for the same protocol is dropped and its callback is never invoked.
        /// </summary>
        public bool canSend;
        /// <summary>
        /// When true, SendData sends every request for the protocol whatever canSend says.
        /// </summary>
        public bool canDuplicate;
        public bool ReSend;

        /// <summary>
        /// The same type serves as the lookup table and as each entry; because this initializer
        /// runs under both constructors, every entry also carries an empty dictionary of its own.
        /// </summary>
        public Dictionary<ApiProtocol, ProtocolChecker> SendCheker = new Dictionary<ApiProtocol, ProtocolChecker>();

        public ProtocolChecker()
        {
            // Enum.GetValues yields one element per defined name, so if two ApiProtocol names
            // shared a value, Add would throw ArgumentException on the second.
            foreach (ApiProtocol item in Enum.GetValues(typeof(ApiProtocol)))
            {
                // Every protocol starts with canDuplicate and ReSend set to true, so by default
                // SendData takes the duplicate-allowed branch.
                SendCheker.Add(item, new ProtocolChecker(true));
            }
        }

        /// <summary>
        /// canSend always starts true, so a fresh entry never blocks its first request.
        /// </summary>
        public ProtocolChecker(bool _canDuplicate, bool resend = true)
        {
            ReSend = resend;
            canSend = true;
            canDuplicate = _canDuplicate;
        }
    }

    StringBuilder info = new StringBuilder();
    string _address = string.Empty;

    /// <summary>
    /// Binding the receiver here means that constructing ApiSender also touches
    /// AccountManager.Instance.
    /// </summary>
    private ApiSender()
    {
        _netReceiver = new OnAPIreceiver(AccountManager.Instance.OnApiReceiver);
    }

    protected override void OnInit()
    {
        base.OnInit();

        // Depends on AuthConfig.OnInit having run first; if API_SRV_URL is still null,
        // string.Format treats it as empty and the address becomes "/protocolx.php".
        _address = string.Format("{0}/protocolx.php", AuthConfig.API_SRV_URL);
    }

    /// <summary>
    /// API 전송..
    /// </summary>
    /// <param name="cmd">Cmd.</param>
    /// <param name="msg">Message.</param>
    /// <param name="callback">Callback.</param>
    private void SendData(int cmd, string msg, OnApiCallBack callback)
    {
        // 프로토콜이 가능한지 확인
        if(Checker.SendCheker.ContainsKey((ApiProtocol)cmd))
        {
            // Only commands matching an ApiProtocol key reach this point; any other cmd is ignored
            // silently and its callback is never called.
            var checker = Checker.SendCheker[(ApiProtocol)cmd];

            // 같은 프로토콜이 중복해서 나갈수 있는가? 아니면 마지막꺼만 보내는지
            if (checker.canDuplicate)
            {
                // Offline mode or a lost connection answers synchronously: the callback receives
                // errno ERR_NETWORK (-1), the state is marked offline, and no request is made.
                if (AuthConfig.OFFLINE || !CheckInternet.InternetAvailable)
                {
                    JSONObject err = new JSONObject();
                    err.AddField("errno", ReturnCode.ERR_NETWORK);
                    if (callback != null)
                        callback(err);
                    CheckInternet.SetOffLine();
                    return;
                }

                // The caller already copied its arguments into msg, so the shared builder can be
                // cleared and reused for the envelope.
                info.Remove(0, info.Length);
                // Doubled braces are literal braces; with cmd 2104 and msg "42,7" the payload is
                // {"cmd":2104, "info":[42,7]}, and an empty msg gives an empty info array.
                info.AppendFormat("{{\"cmd\":{0}, \"info\":[{1}]}}", cmd, msg);
                // The coroutine continues over later frames while the request is pending, so the
                // calling P_ method usually returns before any reply is handled.
                StartCoroutine(SendTo(info.ToString(), callback));
            }
            else
            {
                // 같은 프로토콜이 보내지는 중인지 확인
                if (checker.canSend)
                {
                    // This is the same offline short-circuit as in the duplicate branch, applied
                    // only while the entry is not marked busy.
                    if (AuthConfig.OFFLINE || !CheckInternet.InternetAvailable)
                    {
                        JSONObject err = new JSONObject();
                        err.AddField("errno", ReturnCode.ERR_NETWORK);
                        if (callback != null)
                            callback(err);
                        CheckInternet.SetOffLine();
                        return;
                    }
                    info.Remove(0, info.Length);
                    info.AppendFormat("{{\"cmd\":{0}, \"info\":[{1}]}}", cmd, msg);
                    StartCoroutine(SendTo(info.ToString(), callback));
                }
            }

            // Reached after either branch unless the offline check returned first; while canSend
            // stays false, the non-duplicate branch sends nothing.
            checker.canSend = false;

            callback += delegate (JSONObject json)
            {
                checker.canSend = true;
            };
        }
    }

    /// <summary>
    /// 요청을 전송하고 응답을 기다린다.
    /// </summary>
    /// <param name="request">Cmd.</param>
    /// <param name="callback">Callback.</param>
    IEnumerator SendTo(string request, OnApiCallBack callback)
    {
        // The whole envelope travels as the single form field "enc" of a POST to _address.
        WWWForm form = new WWWForm ();
        form.AddField ("enc", request);
        WWW www = new WWW (_address, form);
        www.threadPriority = ThreadPriority.High;

		// timer accumulates seconds since the request began; failed records that the loop ended
		// because of the timeout rather than completion.
		float timer = 0f;
		bool failed = false;

		// 접속이 지연되는지 확인한다. 
		while( !www.isDone )				
		{
			// The limit is checked before the frame's time is added, so the request is abandoned
			// on the first frame after more than CONNECT_TIMEOUT seconds have accumulated.
			if( timer > CONNECT_TIMEOUT)
			{
				failed = true;
				break;	
			}
			// Unscaled, so the timeout also runs while the game is paused (time scale 0).
			timer += Time.unscaledDeltaTime;
			// Yielding null resumes on the next frame, so completion is checked once per frame.
			yield return null;
		}

		// A timeout and a transport error are treated alike: the callback gets errno ERR_NETWORK
		// and the state goes offline.
		if(failed || www.error != null)
		{
			Debug.Log("www error : " + www.error);
			JSONObject err = new JSONObject();
			err.AddField("errno", ReturnCode.ERR_NETWORK);
			if (callback != null)
				callback( err );
            CheckInternet.SetOffLine();
		}
		else if (www.isDone) 
		{
			// The body is decoded as UTF-8 and handed on with the original request text; the state
			// is marked online only after DoRecieve returns.
			DoRecieve(request, Encoding.UTF8.GetString(www.bytes), callback);
            CheckInternet.SetOnline();
		}
        else
        {
            Debug.Log("Network Err");
            JSONObject err = new JSONObject();
            err.AddField("errno", ReturnCode.ERR_NETWORK);
            if (callback != null)
                callback(err);
            CheckInternet.SetOffLine();
        }

        // Releases the request on every path that reaches the end of the coroutine, success or
        // failure.
        www.Dispose();
	}

    /// <summary>
    /// 응답 처리
    /// </summary>
    void DoRecieve(string sendString, string recieveData, OnApiCallBack callback)
    {
        // Serializes response handling on this instance.
        lock (this)
        {
			JSONObject response = new JSONObject(recieveData, -2, false, false);

			// A reply is accepted if it has a cmd field or a nonzero errno; for example
			// {"errno":-2004} is accepted, while {"errno":0} without cmd is rejected.
			if (response != null && (response["cmd"] != null || response["errno"].n != 0f))
			{
				if (_netReceiver != null)
				{
					// The callback is passed to the receiver rather than invoked here, so any
					// result the caller sees arrives through the receiver.
					_netReceiver(response, callback);
				}
			}
			else
			{
				// A rejected reply raises an exception inside the coroutine instead of producing
				// an error callback.
				throw new Exception("cannot parsing");
			}
		}
    }

    /// <summary>
    /// Base64 output uses only letters, digits, '+', '/' and '=', so the value can sit between
    /// quotes in the info array without escaping; "ab" becomes "YWI=".
    /// </summary>
    string Encode(string str)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(str);
        return Convert.ToBase64String(bytes);
    }

    // 1001. HEALTH CHECK
    public void P_HEALTH_CHECK(OnApiCallBack callback = null)
    {
        // Sends no arguments, so the envelope carries an empty info array.
        info.Remove(0, info.Length);
        SendData((int)ApiProtocol.P_HEALTH_CHECK, info.ToString(), callback);
    }

    // 1004. ACCOUNT_GET_LOGIN_NPSN
    // methodid: 1004, param: {"method" : 1004, "req_body": "npsn데이터", "platform":1, "client_metadata:"true or false"}
    public void P_ACCOUNT_GET_LOGIN_NPSN(string npsn, int platformId, int nPvEStage, OnApiCallBack callback = null)
    {
        // The metadata is fetched at call time and, like the npsn, is Base64-encoded before
        // quoting; the numbers stay bare, giving a shape such as "YWI=",1,"e30=", 3.
        string clientMetadata = NPA.NPAccount.Instance.GetMapJsonClientMetadata();

        info.Remove(0, info.Length);
        info.AppendFormat("\"{0}\",{1},\"{2}\", {3}", Encode(npsn), platformId, Encode(clientMetadata), nPvEStage);
        SendData((int)ApiProtocol.P_ACCOUNT_GET_LOGIN_NPSN, info.ToString(), callback);
    }

    // 2002. USER_CHANGE_NAME
    // methodid: 2002, param: {"methodid":2002, "user_id"=user_id, "new_name"=new_name}
    public void P_USER_CHANGE_NAME(string changeName, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        // The new name is Base64-encoded, so any characters in it survive inside the quotes.
        info.AppendFormat("{0},\"{1}\"", AccountManager.CurrentUser.UserId, Encode(changeName));
        SendData((int)ApiProtocol.P_USER_CHANGE_NAME, info.ToString(), callback);
    }

    // 2005. USER_SET_DATA
    public void P_USER_SET_DATA(int xp, int player_level, int gold_cnt, int diamond_cnt, int star_cnt, int chest_slot_cnt, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        // Seven bare numbers: user id, xp, level, gold, diamonds, stars and chest slots; their
        // position in the info array is the only thing that identifies each value.
        info.AppendFormat("{0},{1},{2},{3},{4},{5},{6}", AccountManager.CurrentUser.UserId,
                          xp, player_level, gold_cnt, diamond_cnt, star_cnt, chest_slot_cnt);
        SendData((int)ApiProtocol.P_USER_SET_DATA, info.ToString(), callback);
    }

    // 2006. USER_DROP
    public void P_USER_DROP(long userId, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        // Unlike most requests, the id to drop is passed in rather than read from the current
        // user.
        info.AppendFormat("{0}", userId);
        SendData((int)ApiProtocol.P_USER_DROP, info.ToString(), callback);
    }

    // 2007. USER_DROP_BY_ACCOUNT_ID
    public void P_USER_DROP_BY_ACCOUNT_ID(long accountId, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0}", accountId);
        SendData((int)ApiProtocol.P_USER_DROP_BY_ACCOUNT_ID, info.ToString(), callback);
    }

    // 2008. USER_DROP_BY_DEVICE_ID -> 사용 안함
    public void P_USER_DROP_BY_DEVICE_ID(int nPlatform, string dataKey, string deviceId, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        // Both strings are Base64-encoded; the platform number is sent bare.
        info.AppendFormat("{0},\"{1}\",\"{2}\"", nPlatform, Encode(dataKey), Encode(deviceId));
        SendData((int)ApiProtocol.P_USER_DROP_BY_DEVICE_ID, info.ToString(), callback);
    }

    // 2102. USER_SET_CREATURE
    public void P_USER_SET_CREATURE(int creature_level_id1, int creature_level_id2, int creature_level_id3, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        // The three creature level ids follow the user id in the order given.
        info.AppendFormat("{0},{1},{2},{3}", AccountManager.CurrentUser.UserId, 
                          creature_level_id1, creature_level_id2, creature_level_id3);
        SendData((int)ApiProtocol.P_USER_SET_CREATURE, info.ToString(), callback);
    }

    // 2103. USER_CHOOSE_3RD_CREATURE
    public void P_USER_CHOOSE_3RD_CREATURE(int active_idx, int creature_level_id, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0},{1},{2}", AccountManager.CurrentUser.UserId, active_idx, creature_level_id);
        SendData((int)ApiProtocol.P_USER_CHOOSE_3RD_CREATURE, info.ToString(), callback);
    }

    // 2104. USER_UPGRADE_CREATURE
    public void P_USER_UPGRADE_CREATURE(int creature_level_id, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0},{1}", AccountManager.CurrentUser.UserId, creature_level_id);
        SendData((int)ApiProtocol.P_USER_UPGRADE_CREATURE, info.ToString(), callback);
    }

    // 2105. USER_SWAP_CREATURE
    public void P_USER_SWAP_CREATURE(int creature_level_id_old, int creature_level_id_new, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        // The old id precedes the new one, so swapping the arguments reverses the requested swap.
        info.AppendFormat("{0},{1},{2}", AccountManager.CurrentUser.UserId, creature_level_id_old, creature_level_id_new);
        SendData((int)ApiProtocol.P_USER_SWAP_CREATURE, info.ToString(), callback);
    }

    // 2108. USER_EQUIP_CREATURE
    public void P_USER_EQUIP_CREATURE(int creature_level_id, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0},{1}", AccountManager.CurrentUser.UserId, creature_level_id);
        SendData((int)ApiProtocol.P_USER_EQUIP_CREATURE, info.ToString(), callback);
    }

    // 2106. USER_RESET_CREATURE_LEVEL
    public void P_USER_RESET_CREATURE_LEVEL(OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0}", AccountManager.CurrentUser.UserId);
        SendData((int)ApiProtocol.P_USER_RESET_CREATURE_LEVEL, info.ToString(), callback);
    }

    // 2107. USER_SET_FTUE_COMPLETE
    public void P_USER_SET_FTUE_COMPLETE(OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0}", AccountManager.CurrentUser.UserId);
        SendData((int)ApiProtocol.P_USER_SET_FTUE_COMPLETE, info.ToString(), callback);
    }

    // 2199. USER_UNLOCK_ALL_CREATURE
    public void P_USER_UNLOCK_ALL_CREATURE(OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0}", AccountManager.CurrentUser.UserId);
        SendData((int)ApiProtocol.P_USER_UNLOCK_ALL_CREATURE, info.ToString(), callback);
    }

    // 2201. USER_GACHA_OPEN_PVE -> 사용 안함
    public void P_USER_GACHA_OPEN_PVE(int stageNumber, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0},{1}", AccountManager.CurrentUser.UserId, stageNumber);
        SendData((int)ApiProtocol.P_USER_GACHA_OPEN_PVE, info.ToString(), callback);
    }

    // 2202. USER_GACHA_OPEN_TROPHY
    public void P_USER_GACHA_OPEN_TROPHY(OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0}", AccountManager.CurrentUser.UserId);
        SendData((int)ApiProtocol.P_USER_GACHA_OPEN_TROPHY, info.ToString(), callback);
    }

    // 2203. USER_GACHA_OPEN_IN_SLOT -> 사용 안함
    public void P_USER_GACHA_OPEN_IN_SLOT(int slotNumber, int costDiamond, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0},{1},{2}", AccountManager.CurrentUser.UserId, slotNumber, costDiamond);
        SendData((int)ApiProtocol.P_USER_GACHA_OPEN_IN_SLOT, info.ToString(), callback);
    }

    // 2204. USER_GACHA_OPEN_SHOP
    public void P_USER_GACHA_OPEN_SHOP(string itemCode, OnApiCallBack callback = null)
    {
        // Logs the raw item code before it is encoded for the request.
        Debug.Log(itemCode);
        info.Remove(0, info.Length);
        info.AppendFormat("{0},\"{1}\"", AccountManager.CurrentUser.UserId, Encode(itemCode));
        SendData((int)ApiProtocol.P_USER_GACHA_OPEN_SHOP, info.ToString(), callback);
    }

    // 2207. USER_ADD_PVP_CHEST
    public void P_USER_ADD_PVP_CHEST(OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0}", AccountManager.CurrentUser.UserId);
        SendData((int)ApiProtocol.P_USER_ADD_PVP_CHEST, info.ToString(), callback);
    }

    // 2208. USER_ADD_CHEST_WITH_STAR
    public void P_USER_ADD_CHEST_WITH_STAR(OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0}", AccountManager.CurrentUser.UserId);
        SendData((int)ApiProtocol.P_USER_ADD_CHEST_WITH_STAR, info.ToString(), callback);
    }

    // 2211. USER_ADD_CHEST_WITH_FTUE
    public void P_USER_ADD_CHEST_WITH_FTUE(OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0}", AccountManager.CurrentUser.UserId);
        SendData((int)ApiProtocol.P_USER_ADD_CHEST_WITH_FTUE, info.ToString(), callback);
    }

    // 2209. USER_UNLOCK_CHEST
    public void P_USER_UNLOCK_CHEST(int slotNumber, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0},{1}", AccountManager.CurrentUser.UserId, slotNumber);
        SendData((int)ApiProtocol.P_USER_UNLOCK_CHEST, info.ToString(), callback);
    }

    // 2210. USER_BUY_ITEM
    public void P_USER_BUY_ITEM( string itemCode, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0},\"{1}\"", AccountManager.CurrentUser.UserId, Encode(itemCode));
        SendData((int)ApiProtocol.P_USER_BUY_ITEM, info.ToString(), callback);
    }

    // 2301 USER_START_PVE_STAGE
    public void P_USER_START_PVE_STAGE(OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0}", AccountManager.CurrentUser.UserId);
        SendData((int)ApiProtocol.P_USER_START_PVE_STAGE, info.ToString(), callback);
    }

    // 2302 USER_FINISH_PVE_STAGE
    public void P_USER_FINISH_PVE_STAGE(int stageNumber, bool is_cleared, int xp_delta, int player_level_delta, 
                                        int gold_cnt_delta, int diamond_cnt_delta, int star_cnt_delta, int chest_slot_cnt_delta, 
                                        OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        // Booleans become 1 or 0; for user 42, stage 3 cleared with 50 xp and no other changes
        // gives 42,3,1,50,0,0,0,0,0.
        info.AppendFormat("{0},{1},{2},{3},{4},{5},{6},{7},{8}", AccountManager.CurrentUser.UserId,
                          stageNumber, is_cleared ? 1 : 0, xp_delta, player_level_delta, gold_cnt_delta, 
                          diamond_cnt_delta, star_cnt_delta, chest_slot_cnt_delta);
        SendData((int)ApiProtocol.P_USER_FINISH_PVE_STAGE, info.ToString(), callback);
    }

    // 2303 USER_FINISH_PVP_STAGE
    public void P_USER_FINISH_PVP_STAGE(bool is_win, bool is_restore, int diamond_cnt_delta, int star_cnt_delta, int medal_cnt_delta, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        // Both flags are sent as 1 or 0, ahead of the three deltas.
        info.AppendFormat("{0},{1},{2},{3},{4},{5}", AccountManager.CurrentUser.UserId,
                          is_win ? 1 : 0, is_restore ? 1 : 0, diamond_cnt_delta, star_cnt_delta, medal_cnt_delta);
        SendData((int)ApiProtocol.P_USER_FINISH_PVP_STAGE, info.ToString(), callback);
    }

    // 2304 USER_COLLECT_PVE_REWARD
    public void P_USER_COLLECT_PVE_REWARD(int stageNumber, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0},{1}", AccountManager.CurrentUser.UserId, stageNumber);
        SendData((int)ApiProtocol.P_USER_COLLECT_PVE_REWARD, info.ToString(), callback);
    }

    // 2305 USER_RESTORE_PVE_STAGE -> 사용 안함
    public void P_USER_RESTORE_PVE_STAGE(OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0}", AccountManager.CurrentUser.UserId);
        SendData((int)ApiProtocol.P_USER_RESTORE_PVE_STAGE, info.ToString(), callback);
    }

    // 2401 USER_EXCHANGE_DIAMOND_TO_GOLD
    public void P_USER_EXCHANGE_DIAMOND_TO_GOLD(int requiredGoldCnt, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        // Only the gold amount wanted is sent, after the user id.
        info.AppendFormat("{0},{1}", AccountManager.CurrentUser.UserId, requiredGoldCnt);
        SendData((int)ApiProtocol.P_USER_EXCHANGE_DIAMOND_TO_GOLD, info.ToString(), callback);
    }

    // 2402 USER_SET_MAX_HEART
    public void P_USER_SET_MAX_HEART(OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0}", AccountManager.CurrentUser.UserId);
        SendData((int)ApiProtocol.P_USER_SET_MAX_HEART, info.ToString(), callback);
    }

    // 2403 USER_CHARGE_HEART
    public void P_USER_CHARGE_HEART(int heartCnt, string useChargeSeq, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        // useChargeSeq is quoted exactly as given, without the Base64 encoding used for strings in
        // other requests.
        info.AppendFormat("{0},{1},\"{2}\"", AccountManager.CurrentUser.UserId, heartCnt, useChargeSeq);
        SendData((int)ApiProtocol.P_USER_CHARGE_HEART, info.ToString(), callback);
    }

    // 2501 USER_GET_DAILY_QUEST
    public void P_USER_GET_DAILY_QUEST(OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0}", AccountManager.CurrentUser.UserId);
        SendData((int)ApiProtocol.P_USER_GET_DAILY_QUEST, info.ToString(), callback);
    }

    // 2502 USER_SET_DAILY_QUEST_CLAIM
    public void P_USER_SET_DAILY_QUEST_CLAIM(int mapId, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0},{1}", AccountManager.CurrentUser.UserId, mapId);
        SendData((int)ApiProtocol.P_USER_SET_DAILY_QUEST_CLAIM, info.ToString(), callback);

        // By this point the builder holds the full envelope if SendData built one, or still the
        // bare arguments if no request was built, for example after the offline check returned.
        Debug.Log(info.ToString());
    }

    // 2503 USER_GET_ACHIEVEMENT 
    public void P_USER_GET_ACHIEVEMENT(OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0}", AccountManager.CurrentUser.UserId);
        SendData((int)ApiProtocol.P_USER_GET_ACHIEVEMENT, info.ToString(), callback);
    }

    // 2504 USER_SET_ACHIEVEMENT_CLAIM
    public void P_USER_SET_ACHIEVEMENT_CLAIM(int achievementId, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        info.AppendFormat("{0},{1}", AccountManager.CurrentUser.UserId, achievementId);
        SendData((int)ApiProtocol.P_USER_SET_ACHIEVEMENT_CLAIM, info.ToString(), callback);

        // As with the daily-quest claim, the logged text depends on whether SendData built an
        // envelope.
        Debug.Log(info.ToString());
    }

    // 3000 SHOP_INIT_IAP
    public void P_SHOP_INIT_IAP(string shopCode, OnApiCallBack callback = null)
    {
        info.Remove(0, info.Length);
        // The shop code is the only argument and is quoted exactly as given.
        info.AppendFormat("\"{0}\"", shopCode);
        SendData((int)ApiProtocol.P_SHOP_INIT_IAP, info.ToString(), callback);
    }

    // 3002 SHOP_BUY_ITEM
    public void P_SHOP_BUY_ITEM(string platform, string stampToken, string productId, OnApiCallBack callback = null)
    {
        string clientMetadata = NPA.NPAccount.Instance.GetMapJsonClientMetadata();

        // These defaults are sent when the product is missing from ToyManager's in-app product
        // table: an empty localized price, "USD" and 0.
        string localizedPrice = string.Empty;
        string priceCurrencyCode = "USD";
        float priceAmount = 0f;
        if (ToyManager.Instance.inappProducts.ContainsKey(productId))
        {
            localizedPrice = ToyManager.Instance.inappProducts[productId].localizedPrice;
            priceCurrencyCode = ToyManager.Instance.inappProducts[productId].priceCurrencyCode;
            // The raw amount is divided by 1,000,000 and rounded to two decimals, away from zero,
            // in decimal arithmetic; 1990000 gives 1.99, and 1995000 gives 2.00, which is sent as
            // 2.
            priceAmount = (float)Math.Round((decimal)ToyManager.Instance.inappProducts[productId].priceAmount / 1000000, 2, MidpointRounding.AwayFromZero);
        }

        info.Remove(0, info.Length);
        // Eight values: user id, platform, encoded stamp token, product id, localized price,
        // currency code, numeric price and encoded metadata; only the id and the price are
        // unquoted.
        info.AppendFormat("{0},\"{1}\",\"{2}\",\"{3}\",\"{4}\",\"{5}\",{6},\"{7}\"", AccountManager.CurrentUser.UserId,
            platform, Encode(stampToken), productId, localizedPrice, priceCurrencyCode, priceAmount, Encode(clientMetadata));

        SendData((int)ApiProtocol.P_SHOP_BUY_ITEM, info.ToString(), callback);
    }

    // 3901 SHOP_BUY_ITEM_TEST
    public void P_SHOP_BUY_ITEM_TEST(string platform, string stampToken, string productId, OnApiCallBack callback = null)
    {
        string clientMetadata = "TEST";     // 테스트 빌드
        string localizedPrice = string.Empty;
        string priceCurrencyCode = "USD";
        float priceAmount = 0f;

        info.Remove(0, info.Length);
        // The platform and stampToken arguments are not used: the request always names APPLE,
        // carries Encode("TEST") as the token and TEST as metadata, and does no price lookup.
        info.AppendFormat("{0},\"{1}\",\"{2}\",\"{3}\",\"{4}\",\"{5}\",{6},\"{7}\"", AccountManager.CurrentUser.UserId,
            "APPLE", Encode("TEST"), productId, localizedPrice, priceCurrencyCode, priceAmount, Encode(clientMetadata));

        SendData((int)ApiProtocol.P_SHOP_BUY_ITEM_TEST, info.ToString(), callback);
    }

    public void P_DO_SOMETHING(OnApiCallBack callback = null)
    {
        // Answers without any network traffic: the callback is invoked at once with errno 0, the
        // value of ReturnCode.OK.
        JSONObject err = new JSONObject();
        err.AddField("errno", 0);
        callback(err);
    }
}
