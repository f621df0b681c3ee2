using UnityEngine;
using System;
using UnityRandom = UnityEngine.Random;

public class JoinPopup : BasePopup<JoinPopup>
{
	[Header("Force Button")]
	public GameObject	goButton;

	private int			_mapId;

	public static void Open(int nMapId, OnPopupClose closeCallback)
	{
		if (_popup != null)
		{
			_popup.OpenPopup(closeCallback, null);
			_popup.RequestJoin(nMapId);
		}
	}

	#region [ Overrided ]
	protected override void OnOpen()
	{
		UnityEventManager.StartListeningPacketEvent("OnPacket", OnPacket);
		UnityEventManager.StartListening("NetworkClose", OnNetworkClose);

		goButton.SetActive(false);
	}

	protected override void OnClose()
	{
		UnityEventManager.StopListeningPacketEvent("OnPacket", OnPacket);
		UnityEventManager.StopListening("NetworkClose", OnNetworkClose);
	}

	/// <summary>
	/// Pending force-start and single-play timers are cancelled so neither fires after the popup is
	/// gone.
	/// </summary>
	protected override void ClosePopup()
	{
		CancelInvoke("OnForceStartPressed");
		CancelInvoke("OnStartSinglePlay");
		base.ClosePopup();
	}
	#endregion

	#region [ Api ]
	private void RequestJoin(int nMapId)
	{
		_mapId = nMapId;
		NetworkSender.SendJoinGame(nMapId);

		// 서버가 연결되어있지 않다면 강제 싱글 게임 진행
		if (NetworkManager.IsConnected == false)
		{
			Invoke("OnStartSinglePlay", PvPData.Current.ai_threshold);
		}
	}

	// 해당 팝업이 열려있는 상황에 호출
	private void OnApplicationPause(bool pause)
	{
		if (IsOpen == false)
		{
			return;
		}

		// Backgrounding while matching drops the connection, as leaving would.
		if (pause == true && NetworkManager.IsConnected == true)
		{
			NetworkManager.Instance.OnLocalDisconnected();
		}
	}
	#endregion

	#region [ Callback ]
	// 개발툴의 시인성을 위해 Method를 UI Inspector에서 사용해도 직접 연결하지 않습니다.
	private void OnNetworkClose()
	{
		if (IsOpen == true)
			ClosePopup();
	}

	/// <summary>
	/// Listens the specified packet.
	/// </summary>
	private void OnPacket(SCPacket packet)
	{
		switch ((GCProtocol)packet.proto)
		{
		case GCProtocol.GC_JOIN_GAME_RES:
			_GC_JOIN_GAME_RES(packet);
			break;
		case GCProtocol.GC_USER_LIST_NOTI:
			// 스폰하고, TeamProfile 초기화
			_GC_USER_LIST_NOTI(packet);
			break;
		case GCProtocol.GC_START_MAPLOAD_REQ:
			_GC_START_MAPLOAD_REQ(packet);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Called _s gc join game res.
	/// 브로드 캐스팅하는 사람도 해당 패킷을 보냅니다.
	/// </summary>
	/// <param name="pkt">Package.</param>
	private void _GC_JOIN_GAME_RES(SCPacket pkt)
	{
		// Waits ai_threshold plus 0 to 4 seconds (integer Range excludes 5) before asking the
		// server to force a start.
		int waitTime = PvPData.Current.ai_threshold;

        Debug.Log("PVP TIER = " + AccountManager.CurrentUser.PvpTier);

        if(AccountManager.CurrentUser.PvpTier == 1)
        {
            waitTime += UnityRandom.Range(0, 5);
        }
        else
        {
            waitTime += UnityRandom.Range(0, 5);
        }

        Debug.Log("PVP Wiat = " + waitTime);

        Invoke("OnForceStartPressed", waitTime);
	}

	// 매칭이 완료된 후 보내는 첫번째 패킷
	private void _GC_USER_LIST_NOTI(SCPacket pkt)
	{
		GC_UserListNoti noti = pkt as GC_UserListNoti;

		for (int cnt=0; cnt<noti.userList.Count; ++cnt)
		{
			UserListInfo userInfo = noti.userList[cnt];

			// Only the first entry that is not the local player is kept as the enemy name.
			if (AccountManager.IsLocalPlayer(userInfo.accountSN) == false)
			{
				AccountManager.LastEnemyName = noti.userList[cnt].userName;
				break;
			}
		}
	}

	// 로컬 유저, 상대 유저가  AssetBundle 로딩을 완료하면 서버에서는 게임 시작을 보냅니다.
	private void _GC_START_MAPLOAD_REQ(SCPacket pkt)
	{
		// Fpc를 이용하여 기기 스팩 정보 수집
		System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		float unix_time_stamp;
		TimeSpan timeSpan = System.DateTime.UtcNow - epochStart;
		// Seconds since the Unix epoch; as a float, precision is coarse, on the order of a minute.
		unix_time_stamp = (float)timeSpan.TotalSeconds;

		{
			NPA.NPAccount.Instance.ReportMapCustomEvent("device_stats", new 
				System.Collections.Generic.Dictionary<string, object>{{"fps", FpsCounter.CurrentFPS}, {"ram_mb", GC.GetTotalMemory(false) / 1048576f}, {"snapshot_ts", unix_time_stamp}});
		}

		// Answers
		{
			Fabric.Answers.Answers.LogCustom("device_stats"
				                             , new 
				                             System.Collections.Generic.Dictionary<string, object>{{"fps", FpsCounter.CurrentFPS}, {"ram_mb", GC.GetTotalMemory(false) / 1048576f}, {"snapshot_ts", unix_time_stamp}});
		}

		SceneLoading.MovePlay();

		// Adjust 멀티 매치 완료
		com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("YOUR_ADJUST_EVENT_TOKEN"));
	}
	#endregion

	#region [ UI Event ]
	public void OnForceStartPressed()
	{
		NetworkSender.SendForceStart();
	}

	public void OnStartSinglePlay()
	{
		SceneLoading.MovePlay();

		// Adjust 멀티 매치 완료
		com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("YOUR_ADJUST_EVENT_TOKEN"));
	}

	/// <summary>
	/// Callback on exit pressed
	/// </summary>
	public void OnExitPressed()
	{
		NetworkManager.Instance.OnLocalDisconnected();

		ClosePopup();
	}
	#endregion
}
