/*
 * Runs the tutorial: Init gathers the child FTUEPart components, and each ReloadOn method picks
 * one of them as the static Current before Open runs the step group for the current screen. Parts
 * are matched by stage number for the game and lobby screens, while the gacha, upgrade and arena
 * screens use their own fields. Those fields are nulled once the account has finished that
 * tutorial. The lobby and gacha paths open or close GreetingPopup depending on whether a tutorial
 * step was shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class FTUEPopup : BasePopup<FTUEPopup>
{
	public static FTUEPart Current;

	[Header("[ Lobby ]")]
	public bool lobbyFTUE;

	[Header("[ Non-Stage Based FTUE ]")]
	public FTUEPart gachaFTUE;
	public FTUEPart upgradeFTUE;
	public FTUEPart arenaFTUE;

	[Header("[ Configure ]")]
	public bool ignoreFTUE;

	/// <summary>
	/// The step that Open last started, which Continue advances.
	/// </summary>
	private static FTUEStep _currentStep;
	private List<FTUEPart> _ftueParts = new List<FTUEPart>();

	#region [ Accessor ]
	public static int CURRENTPART
	{
		get
		{
			if (Current == null)
				return FTUEPart.NONE;

			return Current.stage;
		}
	}

	public static bool AvailableUpgradeFTUE
	{
		get
		{
			if (_popup == null)
				return false;

			if (_popup.upgradeFTUE != null) return true;

			return false;
		}
	}
	#endregion


	#region [ Api ]
	/// <summary>
	/// True only for the next unsaved step: with currentStep 2, Available(3) is true and
	/// Available(2) and Available(4) are false.
	/// </summary>
	public static bool Available(int steps)
	{
		if (Current == null)
			return false;

		if (Current.currentStep + 1 == steps)
			return true;

		return false;
	}

	public static void Save(int steps)
	{
		if (Current != null)
			Current.currentStep = steps;
	}
	#endregion


	#region [ PopupMethod ]
	public static void ReloadOnGame()
	{
		// Find returns null when no collected part has this stage, which leaves no active
		// tutorial.
		if (PvEData.Current != null)
			Current = _popup._ftueParts.Find(x=>x.stage == PvEData.Current.stage_no);
	}

	public static void ReloadOnLobby()
	{
		if (AccountManager.CurrentUser != null)
		{
			Current = _popup._ftueParts.Find(x=>x.stage == AccountManager.CurrentUser.PvEStageNo);

		}
		// Open calls the callback with false itself when there is no part or step, so the callback
		// must not be null.
		bool bHaveFTUE = FTUEPopup.Open(FTUEStepGroup.Lobby, delegate (bool success) 
				{
					// 무조건 인사만 하는 경로
				});

		// The greeting is shown only when no lobby tutorial step opened.
		if (bHaveFTUE == false)
		{
			GreetingPopup.Open(AccountManager.CurrentUser.PvEStageNo);
		}
	}

	public static void ReloadOnGacha()
	{
		Current = _popup.gachaFTUE;

		bool bHaveFTUE = FTUEPopup.Open(FTUEStepGroup.Gacha, delegate (bool success) 
				{
					// 무조건 인사만 하는 경로
				});

		if (bHaveFTUE)
		{
			GreetingPopup.Close();
		}
	}

	public static void ReloadOnUpgrade()
	{
        // Resetting to -1 first means a missing team UI, or no upgradable slot, skips the upgrade
        // tutorial entirely.
        UIMyTeam.FtueUpgradableSlotIndex = -1;
        if (UIMyTeam.Instance != null)
        {
            for( int i = 0; i < UIMyTeam.Instance.myTeams.Length; ++i)
            {
                if (UIMyTeam.Instance.myTeams[i].IsUpgradableNow == true)
                {
                    UIMyTeam.FtueUpgradableSlotIndex = i;
                    break;
                }
            }
        }

        if (UIMyTeam.FtueUpgradableSlotIndex >= 0)
		{
			Current = _popup.upgradeFTUE;

            bool bHaveFTUE = FTUEPopup.Open(FTUEStepGroup.Upgrade, delegate (bool success)
                                            {
                                                // 무조건 인사만 하는 경로
                                            });

			if (bHaveFTUE)
			{
				GreetingPopup.Close();
			}
		}
	}

	public static void ReloadOnArena()
	{
		// Only selects the part; nothing is opened here.
		Current = _popup.arenaFTUE;
	}

	public static bool Open(FTUEStepGroup group, OnFTUEClose closeCallback)
	{
		if (Current != null)
		{
			// OnOpen runs even when no step is found and false is returned.
			_popup.OnOpen();

			_currentStep = Current.GetGroup(group);
			if (_currentStep != null)
			{
				_currentStep.Open(closeCallback);
				return true;
			}
			else
			{
				closeCallback(false);
				return false;
			}
		}
		else
		{
			closeCallback(false);
			return false;
		}
	}

	public static void Continue()
	{
		if (_currentStep != null)
			_currentStep.OnContinued();
	}

	public static void Front()
	{
		if (_popup != null)
			_popup.SetFront();
	}

	protected override void Init()
	{
		// Clearing Current first means ReloadOn calls made before parts are chosen start with no
		// active tutorial.
		Current = null;

		// 튜토리얼 건너뜀
		if (ignoreFTUE)
			return;

		for (int cnt=0; cnt<transform.childCount; ++cnt)
		{
			FTUEPart part = transform.GetChild(cnt).GetComponent<FTUEPart>();
			if (part == null)
				continue;

			// 로비상황에서 1회만 발동
			if (lobbyFTUE)
				if (SecurityPlayerPrefs.GetInt(string.Format("SPROUTS_FTUE_LOBBY_STAGE_{0}", part.stage), 0) != 0)
					continue;

			// 스테이지 튜토리얼 패스
			if (part.stage == FTUEPart.NONE)
				continue;

			if (part != null)
				_ftueParts.Add(part);
		}


		// 계정에 튜토리얼 완료 정보가 저장된 경우
		if (AccountManager.CurrentUser.HasFTUEGacha)
			gachaFTUE = null;

		if (AccountManager.CurrentUser.HasFTUEUpgade)
			upgradeFTUE = null;

		if (AccountManager.CurrentUser.HasFTUEArena)
			arenaFTUE = null;
	}
	#endregion
}
