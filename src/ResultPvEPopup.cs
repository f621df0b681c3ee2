/*
 * Shows the result screen at the end of a PvE stage. Open calls ReloadInfo on _popup to reset
 * every panel, rebuild the objective rows from PvEData.Current and the in-match objective UI, and
 * pick the win or lose widgets; then it shows the popup. On a win with item rewards, RunReward
 * runs half a second later, fills the reward card and only then reveals the Next and Lobby
 * buttons. Outside test mode, OpenPopup records progress, reports the result to the server and
 * sends analytics events. The button handlers lock their buttons, then either go to the lobby or
 * restart the same stage.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class ResultPvEPopup : BasePopup<ResultPvEPopup>
{
	[Header("[ Win Particles ]")]
	public GameObject goWinStage;

	[Header("[ Lose ]")]
	public GameObject goTryAgain;

	[Header("[ Stage Info ]")]
	public TMPro.TextMeshProUGUI title;
	public TMPro.TextMeshProUGUI winText;

	[Header("[Stage Objectives]")]
	public GameObject goObjectives;
	public GameObject goReward;
	public GameObject goObjectiveBacking;
	public TMPro.TextMeshProUGUI goal;


	[Header("[Stage Reward]")]
	public TMPro.TextMeshProUGUI reward;
	public UnityEngine.UI.Image rewardIcon;


	public GameObject goLobby;

	public GameObject goTryAgainButton;
	public GameObject goNextButton;

	/// <summary>
	/// Set in ReloadInfo and read later by ReloadGoals, OpenPopup and the fade callback, so
	/// ReloadInfo must run before any of them.
	/// </summary>
	private bool _bLocalWin;
	private SproutCharacter _localPlayer;
	/// <summary>
	/// Rows created by ReloadGoals; each reload destroys and clears them so a reopened popup does
	/// not stack duplicates.
	/// </summary>
	private List<UICollection> _objectives = new List<UICollection>();

	public static void Open(SproutCharacter localChar, SproutCharacter oppChar, bool localWin)
	{
		// Does nothing if the popup is already showing or no instance exists; ReloadInfo runs
		// first because OpenPopup reads _bLocalWin.
		if (IsOpen)
			return;
		if (_popup == null)
			return;
		_popup.ReloadInfo(localChar, oppChar, localWin);
		_popup.OpenPopup(null, null);
	}

	private void ReloadInfo(SproutCharacter localChar, SproutCharacter oppChar, bool localWin)
	{

		_localPlayer = localChar;
		_bLocalWin = localWin;
		// Optional widgets start hidden so nothing from an earlier result carries over; the
		// branches below switch on only what this result needs.
		goWinStage.SetActive(false);
		goTryAgain.SetActive(false);
		goReward.SetActive(false);

		goLobby.SetActive(false);
		goNextButton.SetActive(false);
		goTryAgainButton.SetActive(false);
		goNextButton.SetActive(false);
		// Default headline; a duel win later replaces it with smaller text in the fade callback.
		winText.text = "Stage Clear!";
		winText.fontSize = 100;

		title.text = LocalizationData.Get(PvEData.Current.title);

		// Must stay after _bLocalWin is assigned, since ReloadGoals branches on it.
		ReloadGoals();

		if (_bLocalWin)
		{

			#region audio
			AudioManager.Instance.ShowTrophyAudio();
			#endregion
			// In a seesaw duel the particles wait for the icon fade in ReloadGoals, which switches
			// goWinStage on.
			if(!ZenbeVik.IsSeeSawDuel)
			{
				goWinStage.SetActive(true);
			}else{
				goWinStage.SetActive(false);
			}

			// With rewards, Next and Lobby stay hidden until RunReward shows them; Invoke finds
			// the method by its string name, so renaming RunReward would stop it being found.
			if (PvEData.Current.item_rewards.Count > 0) Invoke("RunReward", 0.5f);
			else
			{
				goNextButton.SetActive(true);
				goLobby.SetActive(true);

				var anim = goNextButton.GetComponent<Animator>();
				anim.enabled = true;
				anim.SetTrigger("Pulse");
			}
		}
		else
		{
			goTryAgain.SetActive(true);
			goTryAgainButton.SetActive(true);
			goLobby.SetActive(true);
			goNextButton.SetActive(false);
		}

	}

	private void ReloadGoals()
	{
		for(int i=0;i<_objectives.Count;i++)
		{
			GameObject.Destroy(_objectives[i].gameObject);
		}
		_objectives.Clear();

		for (int i = 0; i < PvEData.Current.objectives.Count; i++)
		{
			PvEObjective o = PvEData.Current.objectives[i];
			// One Collection prefab row per stage objective; index i also fetches the matching
			// in-match objective from UIController, whose icon, count and completion the row
			// copies.
			GameObject go = Util.AddChild(goObjectives, Resources.Load<GameObject>("Prefabs/UI/List/Collection"));
			UICollection ui = go.GetComponent<UICollection>();
			if(ui != null)
			{
				if(!ZenbeVik.IsSeeSawDuel)
				{
					var objective=UIController.Instance.GetObjective(i);
					ui.icon.sprite = objective.icon.sprite;

					// The row is doubled and the count or completed mark inside it halved, so
					// those marks end near their normal size (2 × 0.5 = 1).
					if(ZenbeVik.IsSeeSawSingle)
					{
						goObjectiveBacking.gameObject.SetActive(false);
						ui.transform.localScale = Vector3.one * 2.0f;
					}
					if(objective.IsCompleted)
					{
						if(ZenbeVik.IsSeeSawSingle)
						{
							goal.text = "Blight Defeated!";
							ui.goCompleted.transform.localScale = Vector3.one*0.5f;
						}
						ui.count.gameObject.SetActive(false);
						ui.goCompleted.SetActive(true);
					}
					else
					{
						if(ZenbeVik.IsSeeSawSingle)
						{
							ui.count.transform.localScale = Vector3.one*0.5f;	
						}
						ui.count.text = objective.count.text;
					}
				}
				else 
				{
					// Duel rows use the first opponent creature's model2d path plus "_B" as the
					// icon, at triple scale; on a loss the goal text is hidden.
					var res = Resources.Load<UnityEngine.UI.Image>(PvEData.Current.oppCreatures[0].cData.model2d + "_B");
					ui.icon.sprite = res.sprite;
					ui.transform.localScale = Vector3.one * 3.0f;
					goObjectiveBacking.SetActive(false);
					ui.count.gameObject.SetActive(false);

					if(!_bLocalWin)
					{
						goal.enabled = false;
					}else{
						ui.goCompleted.SetActive(false);
						goal.text = "Goal";
					}
				}

				_objectives.Add(ui);

				// Duel win: the completed mark is halved on the 3x row (1.5 overall) and the
				// unblighted image is shown. After a 1s delay the icon fades over 0.5s, then the
				// callback restores the goal text, rewrites the headline and turns on the
				// particles.
				if(ZenbeVik.IsSeeSawDuel && _bLocalWin)
				{
					ui.goCompleted.transform.localScale = Vector3.one*0.5f;
					ui.goCompleted.SetActive(true);
					ui.unblighted.sprite = Resources.Load<UnityEngine.UI.Image>(PvEData.Current.oppCreatures[0].cData.model2d).sprite;
					ui.unblighted.gameObject.SetActive(true);
					ui.particle.SetActive(true);

					ui.icon.DOFade(0.0f, 0.5f).SetDelay(1.0f).SetEase(Ease.OutQuint).OnComplete(()=>{
						goal.enabled=true;
						goal.text = "Blight Removed!";
						winText.text = "Now available in Chests";
						winText.fontSize = 50;
						goWinStage.SetActive(true);
					});
				}
			}
		}
	}

	void RunReward()
	{
		// Each pass overwrites the same icon and title, so with several rewards the card shows the
		// last one.
		for (int i = 0; i < PvEData.Current.item_rewards.Count; i++)
		{
			CreatureData creature = CreatureData.Get(PvEData.Current.item_rewards[i].creature, 1);
			GameObject model = Resources.Load<GameObject>(creature.model2d);
			if (model != null)
			{
				rewardIcon.overrideSprite = model.GetComponent<UnityEngine.UI.Image>().sprite;
			}

			reward.text = string.Format("{0}", creature.Title);

			// Below stage 20 the new-creature marker is cleared; otherwise it is set only when the
			// owned creature is level 1 and its count equals the reward count, and left unchanged
			// when that check fails.
			if (AccountManager.CurrentUser.PvEStageNo < 20)
			{
				ZenbeVik.NewCreatureReward = string.Empty;
			}
			else
			{
				UserCreature uc = AccountManager.CurrentUser.GetCreature(PvEData.Current.item_rewards[i].creature);
				if (uc != null && uc.level == 1 && uc.count == PvEData.Current.item_rewards[i].count)
				{
					ZenbeVik.NewCreatureReward = PvEData.Current.item_rewards[i].creature;
				}
			}

		}

		if (PvEData.Current.item_rewards.Count == 0)
		{
			goReward.SetActive(false);
		}
		else
		{

			// Drop-in animation. With origin 200, the card starts at y = -(−200 + 1500) = -1300,
			// 1500 below its place, with x and z zeroed. It rises back with OutBack after 0.25s,
			// while the 0.1s scale-up starts at once.
			var origin = goReward.transform.localPosition.y;
			goReward.transform.localScale = Vector3.zero;
			goReward.transform.localPosition = Vector3.down * ((-origin) + 1500);
			goReward.SetActive(true);
			goReward.transform.DOLocalMoveY(origin, 0.5f).SetDelay(0.25f).SetEase(Ease.OutBack);
			goReward.transform.DOScale(Vector3.one, 0.1f);
		}

		goNextButton.SetActive(true);
		goLobby.SetActive(true);

		var anim = goNextButton.GetComponent<Animator>();
		anim.enabled = true;
		anim.SetTrigger("Pulse");

		
	}

	protected override void OpenPopup(OnPopupClose close, OnPopupConfirm confirm)
	{
		base.OpenPopup(close, confirm);
		// Lobby handlers set this flag back to true.
		UICollectStar.ShowPvEProgress = false;


		if (_bLocalWin) AudioManager.Instance.PopupWinAudio();
		else AudioManager.Instance.PopupLoseAudio();

		// Test mode skips progress, the server report and every analytics event.
		if (ZenbeVik.IsTestMode == false)
		{
			if (_bLocalWin)
			{
				// A star and stage progress are granted locally before the server answers.
				UICollectStar.AddStars = 1;
				AccountManager.CurrentUser.AddPvEStage();
			}

			// On OK a win completes the PvE quest for the local character. On a network error a
			// win gets a heart back. Other codes do nothing.
			ApiSender.Instance.P_USER_FINISH_PVE_STAGE(PvEData.Current.stage_no, _bLocalWin, 0, 0, 0, 0, 0, 0, delegate (JSONObject recv)
			{
				if ((int)recv["errno"].n == ReturnCode.OK)
				{
					if (_bLocalWin)
					{
						QuestManager.Instance.CompletePvEWin(_localPlayer);
					}
				}
				else if ((int)recv["errno"].n == ReturnCode.ERR_NETWORK)
				{
					if (_bLocalWin)
					{
						AccountManager.CurrentUser.RestoreHeart();
					}
				}
			});

			#region Funnel for PVE STAGE COMPLETE
			if (_bLocalWin)
			{
				// Stage 3, for example, gives "stage3_success".
				string funnel = string.Format("stage{0}_success", PvEData.Current.stage_no);
				Debug.Log("PVE STAGE COMPLETE funnel " + funnel);
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("funnel_step", funnel);

				NPA.NPAccount.Instance.ReportMapCustomEvent("funnel", dictionary);
			}
			#endregion //Funnel for PVE STAGE COMPLETE

			#region Fabric.LogCustom npa.ReportMapCustomEvent
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("challenge_type", "pve");
				dictionary.Add("action", "PVEStage");
				dictionary.Add("challenge_id", PvEData.Current.stage_no);
				dictionary.Add("challenge_rating", _bLocalWin ? 1 : 0); //1 for success, 0 for unsuccessful

				NPA.NPAccount.Instance.ReportMapCustomEvent("challenge", dictionary);

				Fabric.Answers.Answers.LogCustom("challenge", dictionary);
			}
			#endregion

			#region Fabric.LogCustom npa.ReportMapCustomEvent

			// Unix time in seconds, as a double: a float keeps only about 7 significant digits.
			System.DateTime systemEpoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			var spanSeconds = (System.DateTime.UtcNow - systemEpoch).TotalSeconds;

			{ 
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary.Add("fps", FpsCounter.CurrentFPS);
				// Dividing bytes by 1048576 gives mebibytes; passing false reads the managed heap
				// size without forcing a collection.
				dictionary.Add("ram_mb", System.GC.GetTotalMemory(false) / 1048576.0f);
				dictionary.Add("snapshot_ts", spanSeconds);

				NPA.NPAccount.Instance.ReportMapCustomEvent("device_stats", dictionary);

				Fabric.Answers.Answers.LogCustom("device_stats", dictionary);
			}
			#endregion

		}
	}

	protected override void OnBackPressed()
	{
		// Back only acts while the popup is visible, and then behaves like Lobby.
		if (goPopup == null)
			return;
		if (goPopup.activeInHierarchy == false)
			return;
		OnLobbyPressed();
	}

	public void OnLobbyPressed()
	{
		goLobby.GetComponent<AnimatedButton>().interactable = false;
		if (NetworkManager.IsConnected) NetworkManager.Instance.OnLocalDisconnected();

		
		// Only stages below 7 ask the lobby to show PvE progress.
		if(PvEData.Current.stage_no < 7 )
		{
			UICollectStar.ShowPvEProgress = true;
		}

		SceneLoading.MoveLobby((int)SCROLL_TYPE.MAIN);
	}

	public void OnTryAgainPressed()
	{
		goTryAgainButton.GetComponent<AnimatedButton>().interactable = false;
		// Reloads the stage by number so PvEData.Current and AiData.Current are reset before
		// replaying.
		PvEData myData = PvEData.GetStage(PvEData.Current.stage_no);
		PvEData.Current = myData;
		AiData.Current = myData.aiData;

		ApiSender.Instance.P_USER_START_PVE_STAGE(delegate (JSONObject recv)
		{
			// On a network error a heart is spent locally: play resumes if one was available,
			// otherwise the lobby opens with the refill prompt. Any code other than these two
			// starts the stage.
			if ((int)recv["errno"].n == ReturnCode.ERR_NETWORK)
			{
				if (AccountManager.CurrentUser.ConsumeHeart())
				{
					SceneLoading.MovePlayPVE(false);
				}
				else
				{
					LobbyStage.ShowLifeRefill = true;
					SceneLoading.MoveLobby((int)SCROLL_TYPE.MAIN);
				}
			}
			else if((int)recv["errno"].n == ReturnCode.ERR_USER_NOT_ENOUGH_HEART)
			{
				LobbyStage.ShowLifeRefill = true;
				SceneLoading.MoveLobby((int)SCROLL_TYPE.MAIN);
			}
			else
			{
				SceneLoading.MovePlayPVE(false);
			}
		});
	}

	public void OnNextPressed()
	{
		// The Next button disables itself and the Lobby button, since both lead to the same lobby
		// load.
		goNextButton.GetComponent<AnimatedButton>().interactable = false;
		goLobby.GetComponent<AnimatedButton>().interactable = false;
		if (NetworkManager.IsConnected) NetworkManager.Instance.OnLocalDisconnected();

		// Unlike Lobby, Next sets the flag whatever the stage number.
		UICollectStar.ShowPvEProgress = true;

		SceneLoading.MoveLobby((int)SCROLL_TYPE.MAIN);
	}
}
