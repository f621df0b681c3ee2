/*
 * Shows the end-of-match result popup: it animates both teams' damage totals, moves the winning
 * team forward and shows the reward panel, and reports the match to the server and to analytics.
 * Open first calls ReloadInfo to store both characters, the result and the medal counts, then
 * calls OpenPopup, which plays audio, updates streaks and sends the finish request. The reward
 * panel is filled in that request's callback. OnSlideInEnd starts the counters and RunResult,
 * which waits for the counters, runs the win or loss layout and then slides in the reward panel
 * with the lobby button. Leaving goes through OnLobbyPressed, also reached from the back button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class ResultWinPopup : BasePopup<ResultWinPopup>
{
    [Header("[ Play Info]")]
    public UIResultTeamSlot   myTeam;
    public UIResultTeamSlot   opponentTeam;
    public TextMeshProUGUI  myDamageText;
    public TextMeshProUGUI  oppDamageText;
    public GameObject       goMyWin;
    public GameObject       goOppWin;
    public GameObject       goVS;
    
    [Header("[ Win Particles]")]
    public GameObject       goFxMyTeamWinLoop;
    public GameObject       goFxOppTeamWinLoop;
    public GameObject       goFxTrophyRays;
    
    [Header("[ Reward ]")]
    public Animator          go3DTrophy;
    public GameObject        goReward;
    public GameObject        goChest;
    public GameObject        goGold;
    public Image             chestIcon;
    public TextMeshProUGUI   chestText;
    public TextMeshProUGUI   chestErrText;
    public TextMeshProUGUI   goldText;
    public TextMeshProUGUI   matchDurationText;
    public GameObject        goMedal;
    public TextMeshProUGUI   medalText;
    /// <summary>
    /// Must carry both an Animator, which gets the "Pulse" trigger when the reward panel lands, and
    /// an AnimatedButton, which is disabled on leaving.
    /// </summary>
    public GameObject        goLobby;
    public GameObject        goTutorial;
    
    
    /// <summary>
    /// Result of the match as passed to Open. It picks the audio, the layout branch, the streak
    /// update and the chest outcome.
    /// </summary>
    bool                        _bLocalWin;

    int                         _localGetStars;
    int                         _oppGetStars;

    /// <summary>
    /// Medal counts copied from the two characters in ReloadInfo. _oppMedal feeds the Elo medal
    /// calculation, and both are reported in the result analytics.
    /// </summary>
    int                         _oppMedal = 0;
    int                         _localMedal = 0;

    SproutCharacter             _localPlayer;
    SproutCharacter             _oppPlayer;
    
    /// <summary>
    /// Does nothing when the popup is already open or the shared _popup instance is null. The data
    /// must be loaded before OpenPopup, because OpenPopup reads _bLocalWin and _oppMedal.
    /// </summary>
    public static void Open(SproutCharacter localChar, SproutCharacter oppChar, bool localWin)
    {
        if (IsOpen == true)
            return;
        
        if (_popup != null)
        {
            _popup.ReloadInfo(localChar, oppChar, localWin);
            _popup.OpenPopup(null, null);
        }
    }

    void ReloadInfo(SproutCharacter localChar, SproutCharacter oppChar, bool localWin)
    {
        _localPlayer = localChar;
        _oppPlayer = oppChar;
        
        myTeam.userName.text = localChar.userName;
        opponentTeam.userName.text = oppChar.userName;
        
        opponentTeam.SetCreatures(oppChar.userCreatures);
        myTeam.SetCreatures(localChar.userCreatures);
        
        _bLocalWin = localWin;
        _localMedal = localChar.medal;
        _oppMedal = oppChar.medal;
        // Hidden here so that RunResult can slide it in from below later.
        goReward.SetActive(false);
    }
    
    public void OnSlideInEnd()
    {
        // The same value is the length of both counters and RunResult's delay, so the win or loss
        // layout starts as the numbers finish counting.
        float duration = 1.5f;

        StartCoroutine(RunAmount(myDamageText, 0, _localPlayer.TotalDamages, duration));
        StartCoroutine(RunAmount(oppDamageText, 0, _oppPlayer.TotalDamages, duration));
        // The three coroutines run side by side on this MonoBehaviour. _localPlayer and _oppPlayer
        // must already be set by ReloadInfo.
        StartCoroutine(RunResult(duration));
    }
    
    IEnumerator RunResult(float delay)
    {
        // Waits for the damage counters to finish before hiding the VS marker and revealing the
        // result.
        yield return new WaitForSeconds(delay);

        goVS.SetActive(false);
        
        if (_bLocalWin == true)
        {
            AudioManager.Instance.ShowTrophyAudio();

            if (goFxTrophyRays != null) 
                goFxTrophyRays.SetActive(true);
            
            if (go3DTrophy != null)
            {
                go3DTrophy.gameObject.SetActive(true);
                go3DTrophy.Play("intro");
            }
            
            if (goFxMyTeamWinLoop != null)
            {
                goFxMyTeamWinLoop.SetActive(true);
                LeanTween.scale(goFxMyTeamWinLoop, Vector3.one * 1.4f, 0.3f);
            }
            goMyWin.SetActive(true);
           
            // The winning slot moves to local Y 0 and grows to 1.2x, while the losing slot is
            // pushed up to Y 600 and shrunk to 0.7x. All four tweens last 0.5 seconds.
            LeanTween.moveLocalY(myTeam.gameObject, 0f, 0.5f).setEaseOutExpo();
            LeanTween.scale(myTeam.gameObject, Vector3.one * 1.2f, 0.5f).setEaseOutExpo();
            
            LeanTween.moveLocalY(opponentTeam.gameObject, 600f, 0.5f).setEaseOutExpo();
            LeanTween.scale(opponentTeam.gameObject, Vector3.one * 0.7f, 0.5f).setEaseOutExpo()
                .setOnComplete(()=>
                {
                    // Once shrunk, the losing slot is moved under the popup root as its first
                    // child. Unity UI draws earlier siblings first, so it ends up behind the rest
                    // of the popup.
                    opponentTeam.transform.SetParent(transform);
                    opponentTeam.transform.SetAsFirstSibling();
                });
        }
        else
        {
            if (goFxOppTeamWinLoop != null)
            {
                goFxOppTeamWinLoop.SetActive(true);
                LeanTween.scale(goFxOppTeamWinLoop, Vector3.one * 1.4f, 0.3f);
            }
            goOppWin.SetActive(true);
            
            // Mirror of the win layout: the opponent moves to Y 290 at 1.2x, and the local team
            // drops to Y -300 at 0.7x before being sent behind the other children.
            LeanTween.moveLocalY(opponentTeam.gameObject, 290f, 0.5f).setEaseOutExpo();
            LeanTween.scale(opponentTeam.gameObject, Vector3.one * 1.2f, 0.5f).setEaseOutExpo();
            
            LeanTween.moveLocalY(myTeam.gameObject, -300f, 0.5f).setEaseOutExpo();
            LeanTween.scale(myTeam.gameObject, Vector3.one * 0.7f, 0.5f).setEaseOutExpo()
                .setOnComplete(()=>
                {
                    myTeam.transform.SetParent(transform);
                    myTeam.transform.SetAsFirstSibling();
                });
        }

        // Matches the 0.5-second team tweens, so the reward panel appears only after the teams
        // have settled.
        yield return new WaitForSeconds(0.5f);
        
        // The panel's laid-out position is captured first, then the panel is offset 600 units
        // below it and tweened back up over 0.3 seconds with an overshoot ease.
        Vector3 targetPos = goReward.transform.localPosition;
        goReward.transform.localPosition = targetPos + Vector3.down * 600f;
        goReward.SetActive(true);
        goReward.transform.DOLocalMove(targetPos, 0.3f).SetEase(Ease.OutBack)
                .OnComplete(() =>
                {
                    Animator pulse = goLobby.GetComponent<Animator>();

                    // The lobby button is activated before SetTrigger so that its Animator is
                    // enabled when the trigger is set.
                    goLobby.SetActive(true);
                    Debug.Log("PULSE: " + pulse.isActiveAndEnabled.ToString());
                    pulse.SetTrigger("Pulse");
                    goTutorial.SetActive(false);
                });
    }

    /// <summary>
    /// Counts the text from start to end over duration seconds. power grows by deltaTime / duration
    /// each frame, and Mathf.Lerp clamps it to 1, so the last frame always shows exactly end.
    /// Example: end = 3000 and duration = 1.5 shows "1,500" at about 0.75 s. Values are rounded up
    /// and shown with thousands separators.
    /// </summary>
    IEnumerator RunAmount(TextMeshProUGUI target, int start, int end, float duration)
    {
        
        float diff = end - start;
        float power = 0f;
        float step = 1f / duration;
        while (power <= 1f)
        {
            power += step * Time.deltaTime;
            float currentDiff = Mathf.Lerp(0f, diff, power);
            float currentValue = start + currentDiff;
            target.text = string.Format("{0:#,0}", Mathf.CeilToInt(currentValue));
            yield return new WaitForEndOfFrame();
        }
    }
    
    protected override void OpenPopup(OnPopupClose close, OnPopupConfirm confirm)
    {
        // The base opening runs first, then the result audio plays. The medal line stays hidden
        // until the server reply fills it in.
        base.OpenPopup(close, confirm);
        if (_bLocalWin == true)
            AudioManager.Instance.PopupWinAudio();
        else
            AudioManager.Instance.PopupLoseAudio();

        goMedal.SetActive(false);
        
        if( ZenbeVik.CurrentMode == PLAY_TYPE.PVP || ZenbeVik.CurrentMode == PLAY_TYPE.PVP_QUALIFY )
        {
            // Only a non-qualify PvP win extends the win streak. Any loss, and any result in
            // PVP_QUALIFY mode, resets the win streak and adds to the loss streak.
            if(_bLocalWin == true && ZenbeVik.CurrentMode != PLAY_TYPE.PVP_QUALIFY)
            {
                AccountManager.CurrentUser.consecutiveWin++;
                AccountManager.CurrentUser.consecutiveLoss = 0;
            }
            else
            {
                AccountManager.CurrentUser.consecutiveWin = 0;
                AccountManager.CurrentUser.consecutiveLoss++;
            }

            // The end time is stored before MatchDuration is read. The duration is split into
            // whole minutes and leftover seconds, so 125.7 s shows as "Time: 2m 5s".
            ZenbeVik.MatchEndSec = Time.realtimeSinceStartup;
            float   fTotalDuration = ZenbeVik.MatchDuration;
            int     nMinutes = (int)(fTotalDuration / 60);
            int     nSecond = ((int) fTotalDuration) % 60;
            
            matchDurationText.text = string.Format("Time: {0}m {1}s", nMinutes, nSecond);
             
            // Default medal change from the Elo table, using the player's current medal count, the
            // opponent's medal count and the result.
            int medalCntDelta = EloData.GetMedal(AccountManager.CurrentUser.CurrentMedal,  _oppMedal, _bLocalWin);

            // In an available qualify round, the Elo value is replaced by a time-based reward.
            // Matches under a minute give 40, and after that the reward drops 1 for every 10
            // seconds past the first minute, with a floor of 5. Example: 150 s gives 90 seconds
            // counted, so 40 - 9 = 31. 420 s gives 360, so 40 - 36 = 4, which is raised to 5.
            if(QualifyRound.IsAvailable == true && ZenbeVik.CurrentMode == PLAY_TYPE.PVP_QUALIFY)
            {
                if(nMinutes < 1)
                {
                    medalCntDelta = 40;
                }
                else if(nMinutes >= 1)
                {
                    nSecond = (nMinutes - 1) * 60 + nSecond;
                    medalCntDelta = 40 - (nSecond / 10);
                }
                if(medalCntDelta < 5)
                {
                    medalCntDelta = 5;
                }
            }

            // Taken before the request so the callback can report the gold gained as the change in
            // CurrentGold between request and reply.
            int prevGold = AccountManager.CurrentUser.CurrentGold;
            
            ApiSender.Instance.P_USER_FINISH_PVP_STAGE(_bLocalWin, false, 0, 0, medalCntDelta, new OnApiCallBack((JSONObject recv) =>
            {
                int     addedGold = AccountManager.CurrentUser.CurrentGold - prevGold;
                
                // On success, a win can give a chest. The chest goes into the slot index sent by
                // the server, and the collect screens are told there is one chest and
                // medalCntDelta medals to add.
                if( (int)recv["errno"].n == ReturnCode.OK) 
                {
                    if(_bLocalWin)
                    {
                        QuestManager.Instance.CompletePvPWin(_localPlayer);

                        if (AccountManager.CurrentUser.IsChestSlotAvailable() == true)
                        {
                            goChest.SetActive(true);
                            chestErrText.gameObject.SetActive(false);
                            
                            JSONObject info = recv["info"];
                            if (info != null)
                            {
                                string chestName = info["chest_name"].str;
                                if (!string.IsNullOrEmpty(chestName))
                                {
                                    ChestData chestData = ChestData.Get(chestName);
                                    // The chest icon is loaded as an Image resource, and only its
                                    // sprite is used to override the displayed icon.
                                    Image image = CachedResources.Load<Image>(chestData.icon);
                                    if (image != null)
                                        chestIcon.overrideSprite = image.sprite;

                                    chestText.text = chestData.Title;

                                    UserChest chest = new UserChest();
                                    chest.From(chestName, (int)info["tier_bonus"].n, 0L);
                                    AccountManager.CurrentUser.HasChestList[(int)info["chest_slot_number"].n] = chest;
                                    UICollectPvP.AddChests = 1;
                                }
                                else
                                {
                                    goChest.SetActive(false);
                                }
                            }
                        }
                        else 
                        {
                            goChest.SetActive(false);
                            chestErrText.gameObject.SetActive(true);
                            chestErrText.text = "<color=#FF5E5EFF>Your Chest Slot is Full!</color>";
                        }
                    }
                    else 
                    {
                        goChest.SetActive(false);
                        chestErrText.gameObject.SetActive(true);
                        chestErrText.text = "<color=#FF5E5EFF>No Chest Reward</color>";
                    }
                    UICollectPvP.AddMedals = medalCntDelta;
                }
                else
                {
                    // When the server reply is not OK, the match is kept as an uncommitted PvP
                    // result. A win still bumps and saves the local win count and advances the
                    // qualify round. medalCntDelta is zeroed so the panel shows "0".
                    AccountManager.CurrentUser.AddUnCommitedPvP(_bLocalWin, 0, 0, 0, 0);
                    if (_bLocalWin)
                    {
                        AccountManager.CurrentUser.PvpWinCnt++;
                        AccountManager.CurrentUser.SavePvPWinCount();
                        QualifyRound.Complete(AccountManager.CurrentUser.PvpWinCnt);
                    }

                    goChest.SetActive(false);
                    chestErrText.gameObject.SetActive(true);
                    chestErrText.text = "You are playing Offline.\nPlay online to earn Chest, Gold and Medals!";
                    medalCntDelta = 0;
                }

                goldText.text = string.Format("+{0:#,0}", addedGold);
                
                goMedal.SetActive(true);
                // A gain shows in gold with a plus sign. Zero or a loss shows in white, and
                // negative numbers keep their own minus sign.
                if (medalCntDelta > 0)
                {
                    medalText.color = new Color32(255, 198, 0, 255);
                    medalText.text = $"+{medalCntDelta}";
                }
                else
                {
                    medalText.color = Color.white;
                    medalText.text = $"{medalCntDelta}";
                }

                // The gold economy event reports the same addedGold as both the total and the free
                // amount, and the current gold as both balances.
                NPA.NPAccount.Instance.ReportMapCustomEvent("econ_source", new Dictionary<string, object>
                {
                    {"virtual_currency", "gold"},
                    {"virtual_currency_type", "soft"},
                    {"virtual_currency_amount", addedGold },
                    {"virtual_currency_free_amount", addedGold},
                    {"virtual_currency_paid_amount", 0 },
                    {"virtual_currency_balance", AccountManager.CurrentUser.CurrentGold},
                    {"virtual_currency_free_balance", AccountManager.CurrentUser.CurrentGold},
                    {"virtual_currency_paid_balance", 0 },
                    {"source", "pvp"},
                    {"action", "pvp_win"},
                    {"target", "pvp"}
                });
                
                // Encodes the levels and names of the first three creatures in slot order. Missing
                // slots become 0, so a two-creature team ends in "LVC!0" and "CC!0".
                string myLineup = string.Format("LVA!{0}_LVB!{1}_LVC!{2}_CA!{3}_CB!{4}_CC!{5}",
                    _localPlayer.userCreatures.Count <= 0 ? 0 : _localPlayer.userCreatures[0].cData.level,
                    _localPlayer.userCreatures.Count <= 1 ? 0 : _localPlayer.userCreatures[1].cData.level,
                    _localPlayer.userCreatures.Count <= 2 ? 0 : _localPlayer.userCreatures[2].cData.level,
                    _localPlayer.userCreatures.Count <= 0 ? "0" : _localPlayer.userCreatures[0].cData.name,
                    _localPlayer.userCreatures.Count <= 1 ? "0" : _localPlayer.userCreatures[1].cData.name,
                    _localPlayer.userCreatures.Count <= 2 ? "0" : _localPlayer.userCreatures[2].cData.name);
                
                string oppLineup = string.Format("LVA!{0}_LVB!{1}_LVC!{2}_CA!{3}_CB!{4}_CC!{5}",
                    _oppPlayer.userCreatures.Count <= 0 ? 0 : _oppPlayer.userCreatures[0].cData.level,
                    _oppPlayer.userCreatures.Count <= 1 ? 0 : _oppPlayer.userCreatures[1].cData.level,
                    _oppPlayer.userCreatures.Count <= 2 ? 0 : _oppPlayer.userCreatures[2].cData.level,
                    _oppPlayer.userCreatures.Count <= 0 ? "0" : _oppPlayer.userCreatures[0].cData.name,
                    _oppPlayer.userCreatures.Count <= 1 ? "0" : _oppPlayer.userCreatures[1].cData.name,
                    _oppPlayer.userCreatures.Count <= 2 ? "0" : _oppPlayer.userCreatures[2].cData.name);
                string arenaNo = string.Format("arena_{0:D2}", AccountManager.CurrentUser.PvpTier);
                string aiName = ZenbeVik.WithAI ? AiData.Current.name : "none";
                // The two placeholder ids are both reported as "PVP_AI". Any other opponent id is
                // sent as is.
                string oppUserId = _oppPlayer.userId == "TESTER_ID" || _oppPlayer.userId == "PVP" ? "PVP_AI" : _oppPlayer.userId;
                Debug.Log(arenaNo);
                Debug.Log("c_ai_name = " + aiName);
                Debug.Log("c_opp_user_id = " + oppUserId);

                // The same result payload goes to two analytics backends, once here and once
                // through Fabric Answers below.
                NPA.NPAccount.Instance.ReportMapCustomEvent("c_pvp_result_game_client", 
                    new Dictionary<string, object>
                    {
                        {"c_opp_user_id", oppUserId},
                        {"c_is_ai_user", ZenbeVik.WithAI},
                        {"c_my_total_hp", _localPlayer.CurrentTotalHp},
                        {"c_opp_total_hp", _oppPlayer.CurrentTotalHp},
                        {"c_my_medal_cnt", (_localMedal)},
                        {"c_opp_medal_cnt", (_oppMedal)},
                        {"c_my_squad", myLineup},
                        {"c_opp_squad", oppLineup},
                        {"c_opp_creature_damage", _oppPlayer.TotalDamages},
                        {"c_swipe_match", PlayStage.Instance.swapSuccessCnt},
                        {"c_match_duration", fTotalDuration},
                        {"c_arena_no", arenaNo},
                        {"c_ai_name", aiName}
                    });

                Fabric.Answers.Answers.LogCustom("c_pvp_result",
                    new Dictionary<string, object>
                    {
                        {"c_opp_user_id", oppUserId},
                        {"c_is_ai_user", ZenbeVik.WithAI},
                        {"c_my_total_hp", _localPlayer.CurrentTotalHp},
                        {"c_opp_total_hp", _oppPlayer.CurrentTotalHp},
                        {"c_my_medal_cnt", (_localMedal)},
                        {"c_opp_medal_cnt", (_oppMedal)},
                        {"c_my_squad", myLineup},
                        {"c_opp_squad", oppLineup},
                        {"c_opp_creature_damage", _oppPlayer.TotalDamages},
                        {"c_swipe_match", PlayStage.Instance.swapSuccessCnt},
                        {"c_match_duration", fTotalDuration},
                        {"c_arena_no", arenaNo},
                        {"c_ai_name", aiName}
                    });
                
                // snapshot_ts is the number of seconds since the Unix epoch in UTC, as a double.
                System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
                double snapshotTs = (System.DateTime.UtcNow - epochStart).TotalSeconds;
                NPA.NPAccount.Instance.ReportMapCustomEvent("device_stats", 
                    new Dictionary<string, object>
                    {
                        {"fps", (FpsCounter.CurrentFPS)},
                        {"ram_mb", (System.GC.GetTotalMemory(false) / 1048576F)},
                        {"snapshot_ts", snapshotTs}
                    });
                Fabric.Answers.Answers.LogCustom("device_stats", 
                    new Dictionary<string, object>
                    {
                        {"fps", (FpsCounter.CurrentFPS)},
                        {"ram_mb", (System.GC.GetTotalMemory(false) / 1048576F)},
                        {"snapshot_ts", snapshotTs}
                    });
                
                
            }));
        }
        else if(ZenbeVik.CurrentMode == PLAY_TYPE.PVE)
        {
            // Test mode skips the PvE finish request entirely. On a network error after a win, a
            // heart is restored and one star is queued for the collect screen.
            if (ZenbeVik.IsTestMode == false)
            {
                ApiSender.Instance.P_USER_FINISH_PVE_STAGE(PvEData.Current.stage_no, _bLocalWin, 0, 0, 0, 0, 0, 0, new OnApiCallBack((JSONObject recv) =>
                {
                    if ((int)recv["errno"].n == ReturnCode.ERR_NETWORK && _bLocalWin)
                    {
                        AccountManager.CurrentUser.RestoreHeart();
                        UICollectStar.AddStars = 1;
                    }
                }));
            }
        }
        else
        {
            // For any other mode, no server call is made and the duration text is hidden.
            Debug.Log("OPEN POPUP - ELSE");
            matchDurationText.enabled = false;
        }
    }
    protected override void OnBackPressed()
    {
        // Back is ignored unless the popup object exists and is active in the hierarchy. Otherwise
        // it acts like the lobby button.
        if (goPopup == null) 
            return;
        if (goPopup.activeInHierarchy == false) 
            return;
        OnLobbyPressed();
    }

    public void OnLobbyPressed()
    {
        // The button is disabled first so that a second tap can't start another disconnect and
        // lobby load. The network session is closed only if it is connected, and then the lobby
        // scene is loaded.
        goLobby.GetComponent<AnimatedButton>().interactable = false;
        
        if( NetworkManager.IsConnected == true )
            NetworkManager.Instance.OnLocalDisconnected();

        SceneLoading.MoveLobby();
    }

    public void OnTutorialPressed()
    {
    }
    
    
}
