/*
 * Drives the lobby screen. It fills the top bar, the team models and the PvE and qualify-round
 * panels from AccountManager.CurrentUser, and keeps the on-screen countdowns current. OnInit
 * subscribes to packet and page-scroll events, starts the lobby music, schedules Reload, adapts
 * the canvas scaler to narrow screens and starts a coroutine that resends stored PvP results;
 * OnClose removes those subscriptions. Reload is the central refresh, reached from Show,
 * OpenTopMenu and the delayed invoke, and it ends by starting coroutines that chain tutorial, tier
 * and collect popups through callbacks. The static fields ShowLifeRefill and WarningStr let other
 * code queue a popup for the next Reload.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class LobbyStage : SceneSingleton<LobbyStage>
{
    /// <summary>
    /// Consumed by Reload: when true it is reset to false and LifeRefillPopup opens, so each
    /// request shows the popup once.
    /// </summary>
    public static bool ShowLifeRefill = false;
    /// <summary>
    /// A non-empty value is shown in a connection warning popup at the end of RunReloadPvP and then
    /// reset to empty, so each message appears once.
    /// </summary>
    public static string WarningStr = string.Empty;

    // Game Objects
    [Header("[ Lobby ]")]
    public GameObject goContent;
    public GameObject lobbyCanvas;

    // Top Menu
    [Header("[ Top Info(Lv, Currency) ]")]
    public GameObject goTopMenu;
    public TextMeshProUGUI userLevel;
    public TextMeshProUGUI userName;
    public Image gaugeLevel;
    public TextMeshProUGUI userGold;
    public TextMeshProUGUI userGem;
    public TextMeshProUGUI userMedal;

    public PageScrollSnap scrollPage;
    public GameObject goSetting;

    // Battle Button
    [Header("[ Battle ]")]
    public AnimatedButton battleButton;
    public AnimatedButton stageButton;
    public GameObject goBattleDisabled;
    public GameObject fxBattleUnlock;

    // Exp Info
    [Header("[ Top Info(Exp) ]")]
    public GameObject goExpProgress;
    public Image gaugeExp;
    public TextMeshProUGUI expText;

    // Team Creatures
    [Header("[ Team Creatures ]")]
    public GameObject[] goCreaturePoses;
    /// <summary>
    /// Spawned lobby model for each team slot, indexed like goCreaturePoses; a null entry means
    /// nothing is spawned at that pose. ReloadTeam keeps it in step with the user's team.
    /// </summary>
    LobbyCreature[] _goTeamCreatures = new LobbyCreature[Configure.MAX_TEAM];

    // PvE Info
    [Header("[ PvE ]")]
    public TextMeshProUGUI lifeStatus;
    public TextMeshProUGUI remainingTime;
    public TextMeshProUGUI nextPvEStage;

    // Qualify Info
    [Header("[ PvP ]")]
    public GameObject goQualifyRound;
    public Image qrProgress;
    public TextMeshProUGUI qrStatus;

    // Creature Counts
    [Header("[ Creatures ]")]
    public GameObject goCreatures;

    // Medal Point
    [Header("[ Medal ]")]
    public GameObject goMedal;

    // Gacha
    [Header("[ Gacha Buttons ]")]
    public UIGachaButton[] gachaButtons;
    public GameObject goGachaButtons;

    // Canvas
    [Header("[ Main Canvas ]")]
    public Canvas mainCanvas;

    // Transforms
    [Header("[ Transforms ]")]
    public RectTransform rtGoTop;
    public RectTransform rtGoMain;

    // Page tab
    [Header("[ Page Tab ]")]
    public UnityEngine.UI.Toggle[] tabMenu;

    // Auto Matching
    [Header("[ Hunt / Duel ]")]
    public GameObject goHunt;
    public GameObject goDuel;

    // Starter Pack
    [Header("[ StarterPack ]")]
    public GameObject goStarterPack;
    public TextMeshProUGUI packageRemain;
    public Image packageIcon;

    /// <summary>
    /// Both static entry points do nothing if no instance exists yet; Show also reloads this screen
    /// and then the UIMyTeam and UICreatures pages.
    /// </summary>
    public static void Show()
    {
        if (null != _instance)
        {
            _instance.goContent.SetActive(true);
            _instance.lobbyCanvas.SetActive(true);
            _instance.Reload();

            UIMyTeam.Instance.Reload();
            UICreatures.Instance.Reload();
        }
    }

    public static void Hide()
    {
        if (null != _instance)
        {
            _instance.goContent.SetActive(false);
            _instance.lobbyCanvas.SetActive(false);
        }
    }

    /// <summary>
    /// Unlike Show and Hide, these getters dereference _instance without a null check, so they need
    /// an initialized lobby.
    /// </summary>
    public static Canvas MainCanvas
    {
        get
        {
            return _instance.mainCanvas;
        }
    }

    public static Vector3 UserLevelPos
    {
        get
        {
            return _instance.userLevel.transform.position;
        }
    }

    public static void OpenTopMenu()
    {
        if (null == _instance)
            return;
        _instance.goTopMenu.SetActive(true);
        _instance.Reload();
    }

    /// <summary>
    /// Read only by Reload: while it is false, a current mode of PVE is reset to NONE whenever the
    /// lobby reloads.
    /// </summary>
    private bool bCheckPvE = false;

    protected override void OnInit()
    {
        // Clears the PvE selection and greyscale rendering left from any earlier session before
        // the lobby builds itself.
        PvEData.Current = null;
        Configure.IsGreyScale = false;

        for (int i = 0; i < Configure.MAX_TEAM; ++i)
            _goTeamCreatures[i] = null;

        // Each subscription here is removed in OnClose under the same name and handler, so any new
        // listener needs a matching removal there.
        UnityEventManager.StartListeningPacketEvent("OnPacket", OnPacket);
        UnityEventManager.StartListeningIntEvent("PageScrollStart", OnPageScollStart);
        UnityEventManager.StartListeningIntEvent("PageScrollEnd", OnPageScollEnd);

        SceneManager.sceneLoaded += OnSceneWasLoaded;

        AudioManager.Instance.PlayBackgroundMusic(AudioManager.Instance.bgm_lobby);

        // Invoke looks Reload up by its name string, so renaming the method silently stops this
        // delayed first refresh.
        Invoke("Reload", 0.01f);

        // check resolution
        CanvasScaler scaler = MainCanvas.GetComponent<CanvasScaler>();

        // Compares width/height ratios. A 1125x2436 screen gives about 0.46, which is narrower
        // than, say, a 0.5625 reference, so matchWidthOrHeight becomes 0 and the scaler matches
        // width and keeps content within the screen horizontally.
        if (MainCanvas.pixelRect.width / MainCanvas.pixelRect.height < scaler.referenceResolution.x / scaler.referenceResolution.y)
        {
            scaler.matchWidthOrHeight = 0f;
            Debug.Log("Resolution: " + MainCanvas.pixelRect.width + ", " + MainCanvas.pixelRect.height);

            // Only this exact pixel size gets extra insets: the main area shrinks by 60 units at
            // top and bottom.
            if (MainCanvas.pixelRect.width == 1125 && MainCanvas.pixelRect.height == 2436)
            {
                Debug.Log("MAX: " + rtGoTop.rect.yMax);
                Debug.Log("MIN: " + rtGoTop.rect.yMin);
                rtGoMain.offsetMax = new Vector2(rtGoMain.offsetMax.x, -60f);
                rtGoMain.offsetMin = new Vector2(rtGoMain.offsetMin.x, 60f);

                // Setting offsetMax and offsetMin to the same -90 moves the whole top bar down 90
                // units without changing its height.
                rtGoTop.offsetMax = new Vector2(rtGoTop.offsetMax.x, -90f);
                rtGoTop.offsetMin = new Vector2(rtGoTop.offsetMin.x, -90f);
            }
        }

        // check pvp result
        StartCoroutine("RunComitPvPResult");
    }

    protected override void OnClose()
    {
        // sceneLoaded is a static event, so the handler must be removed here or the delegate keeps
        // pointing at this closed object.
        SceneManager.sceneLoaded -= OnSceneWasLoaded;

        UnityEventManager.StopListeningPacketEvent("OnPacket", OnPacket);
        UnityEventManager.StopListeningIntEvent("PageScrollStart", OnPageScollStart);
        UnityEventManager.StopListeningIntEvent("PageScrollEnd", OnPageScollEnd);
    }

    private void OnSceneWasLoaded(Scene scene, LoadSceneMode mode)
    {
        // Only the scene named "2.Lobby" triggers this: unreferenced assets are unloaded, then
        // after 0.1 s ReloadFTUE re-runs the lobby tutorial check.
        if (scene.name.Equals("2.Lobby"))
        {
            Resources.UnloadUnusedAssets();

            Invoke("ReloadFTUE", 0.1f);
        }
    }

    /// <summary>
    /// Rebuilds every lobby widget from the current user. It is safe to call repeatedly, except
    /// that the qualify-round branches also advance user flags.
    /// </summary>
    public override void Reload()
    {
        userName.text = AccountManager.CurrentUser.UserName;

        var userLev = AccountManager.CurrentUser.CurrentLv;
        
        userLevel.text = string.Format("{0}", userLev);
        // GetProgress is called right before the text line, so the ExpData Last values it reads
        // belong to this level and experience, as in RunExp.
        gaugeExp.fillAmount = ExpData.GetProgress(userLev, AccountManager.CurrentUser.CurrentExp);
        expText.text = string.Format("{0}/{1}", ExpData.LastCurrent, ExpData.LastTotalCurrent);
        // "#,0" inserts group separators, e.g. 12345 becomes "12,345" under an English culture.
        userMedal.text = string.Format("{0:#,0}", AccountManager.CurrentUser.CurrentMedal);

        AccountManager.CurrentUser.ReloadChestSlots();

        // PVE
        if (AccountManager.CurrentUser.PvEStageNo == 110)
        {
            // At PvEStageNo 110 the label reads Coming Soon and the stage button is disabled;
            // otherwise it names the next stage, e.g. 7 gives "Stage 8". The else branch leaves
            // interactable unchanged.
            nextPvEStage.text = "Coming\nSoon";
            stageButton.interactable = false;
        }
        else
        {
            nextPvEStage.text = string.Format("Stage {0}", AccountManager.CurrentUser.PvEStageNo + 1);
        }

        ReloadTeam();
        
        // no pvp mode
        if (false == AccountManager.CurrentUser.IsUnlockedDuel)
        {
            // Without the duel unlock, the medal and gacha panels are hidden; this method has no
            // branch that shows them.
            goMedal.SetActive(false);
            goGachaButtons.SetActive(false);
        }

        // Qualify Round
        if (QualifyRound.IsAvailable)
        {
            // 듀얼 튜토리얼 완료 후
            if (AccountManager.CurrentUser.HasFTUEUnlockDuel)
            {
                // This branch covers an available qualify round after the duel tutorial is done.
                goQualifyRound.SetActive(true);

                // On the first visit at part 1 the flag is set at once, so the slide-in plays only
                // once. The panel is pushed 1152 units right and tweened back over 1.5 s, and its
                // progress is filled only when the tween ends.
                if (false == AccountManager.CurrentUser.QualifyRoundStarted && QualifyRound.Current.partIndex == 1)
                {
                    AccountManager.CurrentUser.QualifyRoundStarted = true;

                    float xPos = goQualifyRound.transform.localPosition.x;
                    goQualifyRound.transform.localPosition += Vector3.right * 1152f;

                    LeanTween.moveLocalX(goQualifyRound, xPos, 1.5f).setOnComplete(() =>
                    {
                        // The fill divides by a literal 5 while the text uses PART_MAX, e.g. part
                        // 2 gives a 0.4 fill and "2/PART_MAX".
                        qrProgress.fillAmount = QualifyRound.Current.partIndex / 5f;
                        qrStatus.text = string.Format("{0}/{1}", QualifyRound.Current.partIndex, QualifyRound.PART_MAX);
                    });
                }
                else if (QualifyRound.Current.partIndex == 0)
                {
                    // At part 0 the panel is hidden; the funnel report below also fires for this
                    // state, on every Reload that reaches it.
                    goQualifyRound.SetActive(false);
                }
                else
                {
                    qrProgress.fillAmount = QualifyRound.Current.partIndex / 5f;
                    qrStatus.text = string.Format("{0}/{1}", QualifyRound.Current.partIndex, QualifyRound.PART_MAX);
                }

                if (QualifyRound.Current.partIndex == 0)
                {
                    NPA.NPAccount.Instance.ReportMapCustomEvent("funnel",
                       new Dictionary<string, object> { { "funnel_step", "ftue_complete" } });
                }
            }
            else
            {
                // Before the duel tutorial, the battle button is swapped for its disabled
                // placeholder.
                goQualifyRound.SetActive(false);
                battleButton.gameObject.SetActive(false);
                goBattleDisabled.SetActive(true);
            }

            // RunReloadPvP starts in every qualify branch, but in the completion branch it starts
            // only after the exit tween.
            StartCoroutine("RunReloadPvP");
        }
        else if (false == AccountManager.CurrentUser.QualifyRoundCompleted)
        {
            // The round is no longer available but not yet marked complete, so the completion
            // sequence plays. Offline, the tier is forced to 1 and saved locally before PvP data
            // reloads.
            if(false == CheckInternet.InternetAvailable)
            {
                AccountManager.CurrentUser.PvpTier = 1;
                AccountManager.CurrentUser.PvpTierName = "pvp_tier_1";
                AccountManager.CurrentUser.SavePvPTier();
                AccountManager.CurrentUser.ReloadPvP();
            }

            // Shows full progress, waits 1.5 s, slides the panel out to x 1500 over 1.5 s with
            // ease-out, then hides it and starts RunReloadPvP.
            goQualifyRound.SetActive(true);
            qrProgress.fillAmount = 1;
            qrStatus.text = string.Format("{0}/{1}", QualifyRound.PART_MAX, QualifyRound.PART_MAX);

            LeanTween.moveLocalX(goQualifyRound, 1500f, 1.5f).setDelay(1.5f).setEaseOutQuart().setOnComplete(() =>
            {
                goQualifyRound.SetActive(false);
                StartCoroutine("RunReloadPvP");
            });
            // The flag is set immediately rather than in the tween callback, so later Reloads take
            // the last branch even before the slide-out ends.
            AccountManager.CurrentUser.QualifyRoundCompleted = true;
        }
        else
        {
            goQualifyRound.SetActive(false);
            StartCoroutine("RunReloadPvP");
        }

        if (false == bCheckPvE && ZenbeVik.CurrentMode == PLAY_TYPE.PVE)
            ZenbeVik.CurrentMode = PLAY_TYPE.NONE;

        // The starter pack appears when PackageData has a current pack; Update then counts it down
        // and hides it once it expires.
        PackageData.Reload();
        if (null != PackageData.Current)
            goStarterPack.SetActive(true);

        // 천장 BG
        InitBackground.Instance.Reload();

        if (ShowLifeRefill)
        {
            ShowLifeRefill = false;
            LifeRefillPopup.Open();
        }
    }

    /// <summary>
    /// Waits for the end of the frame, then takes one of two popup chains. Each step opens the next
    /// from its close callback, so the popups appear in sequence rather than at once.
    /// </summary>
    private System.Collections.IEnumerator RunReloadPvP()
    {
        yield return new WaitForEndOfFrame();

        // After a tier change, the arena tutorial runs first. Its callback opens the new-tier
        // popup after 1.5 s, then clears hasChangedPvP, writes the medal count into the
        // player_rank default field (updating or adding it), and then collects PvP rewards, new
        // creatures and stars in turn.
        if (AccountManager.CurrentUser.hasChangedPvP && AccountManager.CurrentUser.PvpTier > 0)
        {
            FTUEPopup.ReloadOnArena();
            bool bCheckFTUE = FTUEPopup.Open(FTUEStepGroup.Arena, (success) => {
                OpenNewPVPTier(() =>
                {
                    AccountManager.CurrentUser.hasChangedPvP = false;
                    var fieldValues = NPA.NPAccount.Instance.GetMapFieldDefaultValues();
                    if (null != fieldValues)
                    {
                        if (fieldValues.ContainsKey("player_rank"))
                        {
                            fieldValues["player_rank"] = AccountManager.CurrentUser.CurrentMedal;
                        }
                        else
                        {
                            fieldValues.Add("player_rank", AccountManager.CurrentUser.CurrentMedal);
                        }

                        NPA.NPAccount.Instance.SetMapFieldDefaultValues(fieldValues);
                    }

                    UICollectPvP.Collect();
                    LobbyNewCreaturePopup.Open(() =>
                    {
                        UICollectStar.Collect();
                    });
                });
            });

            // When FTUEPopup.Open returns true, the greeting popup is closed.
            if (bCheckFTUE)
                GreetingPopup.Close();
        }
        else
        {
            UICollectPvP.Collect();
            LobbyNewCreaturePopup.Open(() =>
            {
                // 스테이지5, 8, 15 승리이면 별 숨김
                if (AccountManager.CurrentUser.PvEStageNo == 5 
                    || AccountManager.CurrentUser.PvEStageNo == 8
                    || AccountManager.CurrentUser.PvEStageNo == 15)
                {
                    // Setting AddStars to 0 before Collect is what suppresses the star animation
                    // for those stages.
                    UICollectStar.AddStars = 0;
                }

                UICollectStar.Collect();
            });
        }

        if (!string.IsNullOrEmpty(WarningStr))
        {
            WarningPopup.Open("ERROR_TITLE_CONNECTION", WarningStr);
            WarningStr = string.Empty;
        }
    }

    private void OpenNewPVPTier(OnPopupClose callback)
    {
        StartCoroutine(RunNewPVPTier(callback));
    }

    /// <summary>
    /// Waits 1.5 s, opens the new-tier popup and stores 1 under a key built from the current PvP
    /// id, e.g. id 3 gives SPROUTS_NEW_PVP_ID_3.
    /// </summary>
    private System.Collections.IEnumerator RunNewPVPTier(OnPopupClose callback)
    {
        yield return new WaitForSeconds(1.5f);

        PvPPopup.OpenNew(callback);
        PlayerPrefs.SetInt(string.Format("SPROUTS_NEW_PVP_ID_{0}", PvPData.Current.id), 1);
    }

    /// <summary>
    /// Runs 0.1 s after init and only when online. Each stored PvP result is sent to the server one
    /// second apart. Results whose reply errno is not OK go into failList, which then replaces the
    /// stored list and is saved.
    /// </summary>
    private System.Collections.IEnumerator RunComitPvPResult()
    {
        yield return new WaitForSeconds(0.1f);
        if (CheckInternet.InternetAvailable)
        {
            PvPResults uncommited = AccountManager.CurrentUser.UnCommitedPvPResults;
            if (uncommited.List.Count > 0)
            {
                var failList = new List<PvPResult>();
                for (int i = 0; i < uncommited.List.Count; ++i)
                {
                    PvPResult result = uncommited.List[i];
                    ApiSender.Instance.P_USER_FINISH_PVP_STAGE(result.win, true, result.getDiamond, result.getStar,
                        result.getMedal, (JSONObject recv) =>
                        {
                            var err = (int)recv["errno"].n;
                            if (err != ReturnCode.OK)
                                failList.Add(result);
                        });

                    yield return new WaitForSeconds(1f);
                }
                uncommited.List = failList;
                AccountManager.CurrentUser.SavePvPResults();
            }
        }
    }

    private void SetFrontTopMenu()
    {
        // Later siblings draw on top, so index 2 brings the top menu in front of the lower
        // siblings while experience is shown, and index 1 puts it back.
        goTopMenu.transform.SetSiblingIndex(2);
    }

    private void SetBackTopMenu()
    {
        goTopMenu.transform.SetSiblingIndex(1);
    }

    /// <summary>
    /// Adds one experience point. Progress is computed for exp+1 at the current level, the level is
    /// raised when that fills the bar, and both are saved before the 0.5 s gauge tween, whose
    /// callback redraws the gauge for the new level and experience.
    /// </summary>
    public void RunExp()
    {
        goExpProgress.SetActive(true);
        userName.gameObject.SetActive(false);
        SetFrontTopMenu();

        float progress = ExpData.GetProgress(AccountManager.CurrentUser.CurrentLv, AccountManager.CurrentUser.CurrentExp + 1);
        expText.text = string.Format("{0}/{1}", ExpData.LastCurrent, ExpData.LastTotalCurrent);
        
        bool bLevUp = false;
        // E.g. if exp+1 makes the values 10/10, the level goes up and the callback opens
        // LevelUpPopup.
        if(ExpData.LastCurrent == ExpData.LastTotalCurrent)
        {
            ++AccountManager.CurrentUser.CurrentLv;
            bLevUp = true;
        }

        ++AccountManager.CurrentUser.CurrentExp;
        AccountManager.CurrentUser.SaveExp();

        gaugeExp.DOFillAmount(progress, 0.5f).OnComplete(() =>
        {
            gaugeExp.fillAmount = ExpData.GetProgress(AccountManager.CurrentUser.CurrentLv, AccountManager.CurrentUser.CurrentExp);
            expText.text = string.Format("{0}/{1}", ExpData.LastCurrent, ExpData.LastTotalCurrent);

            if (bLevUp)
            {
                LevelUpPopup.Open("item_gacha_medium");
                EndRunExp();
            }
        });

        // A zero-length scale tween with a 2 s delay acts as a timer that closes the experience
        // display. After a level-up, EndRunExp can run twice; it only toggles objects, so the
        // result is the same.
        goExpProgress.transform.DOScale(Vector3.one, 0f).SetDelay(2f).OnComplete(() =>
        {
            EndRunExp();
        });
    }

    public void EndRunExp()
    {
        SetBackTopMenu();
        goExpProgress.SetActive(false);
        userName.gameObject.SetActive(true);
    }

    /// <summary>
    /// Spawns the level-1 model of creatureName under pose nPos and stores it in slot 0 of
    /// _goTeamCreatures.
    /// </summary>
    public void AddFTUETeam(string creatureName, int nPos)
    {
        var cData = CreatureData.Get(creatureName, 1);
        GameObject goCreature = Util.AddChild(goCreaturePoses[nPos], Resources.Load<GameObject>(cData.model));
        _goTeamCreatures[0] = new LobbyCreature(cData.model, goCreature);
    }

    /// <summary>
    /// Reconciles the spawned models with the team list. Slots past the team count are destroyed, a
    /// slot whose model path differs is replaced, an empty slot is spawned, and a matching slot is
    /// kept. Entries with null cData are skipped and keep whatever model they had.
    /// </summary>
    private void ReloadTeam()
    {
        var teamList = AccountManager.CurrentUser.GetTeams();
        for (int i = 0; i < Configure.MAX_TEAM; ++i)
        {
            if(i >= teamList.Count)
            {
                if (null != _goTeamCreatures[i])
                {
                    Destroy(_goTeamCreatures[i].goCreature);
                    _goTeamCreatures[i] = null;
                }
            }
            else
            {
                var cData = teamList[i].cData;
                if (null == cData)
                    continue;

                if (null != _goTeamCreatures[i] && false == cData.model.Equals(_goTeamCreatures[i].model))
                {
                    Destroy(_goTeamCreatures[i].goCreature);
                    _goTeamCreatures[i] = null;

                    var goTeam = Util.AddChild(goCreaturePoses[i], Resources.Load<GameObject>(cData.model));
                    _goTeamCreatures[i] = new LobbyCreature(cData.model, goTeam);
                }
                else if (null == _goTeamCreatures[i])
                {
                    var goTeam = Util.AddChild(goCreaturePoses[i], Resources.Load<GameObject>(cData.model));
                    _goTeamCreatures[i] = new LobbyCreature(cData.model, goTeam);
                }
            }
        }
    }

    private void ReloadFTUE()
    {
        FTUEPopup.ReloadOnLobby();
    }

    private void SetBattleButton(bool bEnable)
    {
        // Acts only while the battle button is active in the hierarchy. Disabling tints every
        // child Image to 70% grey at half alpha and turns off raycasts; enabling restores white
        // and raycasts.
        if (!bEnable)
        {
            if (battleButton.gameObject.activeInHierarchy)
            {
                battleButton.interactable = false;
                Image[] collBtnUI = battleButton.GetComponentsInChildren<Image>();
                foreach (Image ui in collBtnUI)
                {
                    ui.color = new Color(0.7f, 0.7f, 0.7f, 0.5f);
                    ui.raycastTarget = false;
                }
            }
        }
        else
        {
            if (battleButton.gameObject.activeInHierarchy)
            {
                battleButton.interactable = true;
                Image[] collBtnUI = battleButton.GetComponentsInChildren<Image>();
                foreach (Image ui in collBtnUI)
                {
                    ui.color = Color.white;
                    ui.raycastTarget = true;
                }
            }
        }
    }

    float updateTime = 0f;
    void Update()
    {
        // Escape, which Unity also reports for the Android back key, sends OnBackPressed to the
        // popup on top of the open-popup stack.
        if (Input.GetKeyDown(KeyCode.Escape) && BasePopup.HASPOPUP > 0)
        {
            var popupUI = BasePopup.OPENPOPUP.Peek();
            popupUI.SendMessage("OnBackPressed");
        }

        Move3DCamera.Instance.OnUpdate();

        // The block below runs once the accumulated time passes 0.05 s.
        updateTime += Time.deltaTime;
        if(updateTime > 0.05f)
        {
            AccountManager.CurrentUser.UpdateHeart();

            if (AccountManager.CurrentUser.Heart == UserDef.MAX_HEART)
            {
                lifeStatus.text = string.Format("{0}", AccountManager.CurrentUser.Heart);
                remainingTime.text = string.Format("{0}", "MAX");
            }
            else
            {
                // Seconds until the next heart: the recovery time minus the time since the last
                // charge. E.g. a 600 s recovery with 125 s elapsed gives 475, shown as "7m 55s".
                int leftSecond = (int)(UserDef.HEART_RECOVERY_TIME - System.DateTime.UtcNow.Subtract(AccountManager.CurrentUser.LastHeartChargeTime).TotalSeconds);

                lifeStatus.text = string.Format("{0}", AccountManager.CurrentUser.Heart);
                remainingTime.text = string.Format("{0}m {1:d2}s", (leftSecond / 60), leftSecond % 60);
            }

            for (int i = 0; i < gachaButtons.Length; ++i)
            {
                gachaButtons[i].OnUpdate();
            }

            if (ChestInfoPopup.IsOpen)
                ChestInfoPopup.OnUpdate();

            if (LifeRefillPopup.IsOpen)
                LifeRefillPopup.OnUpdate();

            // pvp
            for(int i = 0; i < UIPageTabs.Instance.pageTabs.Length; ++i)
            {
                UIPageTabs.Instance.pageTabs[i].OnUpdate();
            }
            // end pvp

            if (goStarterPack.activeInHierarchy)
            {
                // The pack icon is reloaded from the creature's 2D prefab on each pass while the
                // pack is visible.
                var cData = CreatureData.Get(PackageData.Current.creature, 1);
                GameObject goCreature = Resources.Load<GameObject>(cData.model2d);
                packageIcon.overrideSprite = goCreature.GetComponent<Image>().sprite;

                // 유효시간 체크
                System.DateTime endDate = PackageData.LastIssueDate.AddHours(PackageData.Current.duration);
                // The pack expires duration hours after its issue date. Above 3600 s it shows
                // hours and minutes, e.g. 5400 s as "1h 30m"; from 1 to 3600 s it shows minutes
                // and seconds, e.g. 90 s as "1m 30s"; at zero or below the pack data is reloaded
                // and the pack hidden.
                int leftSecond = (int)(endDate - System.DateTime.UtcNow).TotalSeconds;
                if (3600 < leftSecond)
                    packageRemain.text = string.Format("{0}h {1:d2}m", (int)(endDate - System.DateTime.UtcNow).TotalHours, (endDate - System.DateTime.UtcNow).Minutes);
                else if (0 < leftSecond)
                    packageRemain.text = string.Format("{0}m {1:d2}s", (endDate - System.DateTime.UtcNow).Minutes, (endDate - System.DateTime.UtcNow).Seconds);
                else
                {
                    PackageData.Reload();
                    goStarterPack.SetActive(false);
                }
            }
        }
    }

    private void OnPacket(SCPacket packet)
    {
    }

    private void OnPageScollStart(int page)
    {
    }

    private void OnPageScollEnd(int page)
    {
        // Any open swap-mode popup is closed once a page scroll finishes.
        SwapModePopup.Close();
    }

    public void OnPvPPressed()
    {
        PvPPopup.Open();
    }

    public void OnBattlePressed()
    {
        // The button is disabled first so further taps are ignored; only JoinPopup's close
        // callback turns it back on. The qualify scene load does not.
        SetBattleButton(false);

        if (AuthConfig.OFFLINE)
        {
            if (QualifyRound.IsAvailable)
            {
                // In offline mode the network init is skipped; the online branch runs the same
                // qualify-or-join choice inside InitNetwork's callback.
                PvEData.Current = PvEData.Get(QualifyRound.Current.pve);
                AiData.Current = PvEData.Current.aiData;
                SceneLoading.MovePlayPVPQualify();
            }
            else
            {
                JoinPopup.Open(AccountManager.CurrentUser.CurrentMedal, () =>
                {
                    SetBattleButton(true);
                });
            }
        }
        else
        {
            AccountManager.Instance.InitNetwork((recv) =>
            {
                if (QualifyRound.IsAvailable)
                {
                    PvEData.Current = PvEData.Get(QualifyRound.Current.pve);
                    AiData.Current = PvEData.Current.aiData;
                    SceneLoading.MovePlayPVPQualify();
                }
                else
                {
                    JoinPopup.Open(AccountManager.CurrentUser.CurrentMedal, () =>
                    {
                        SetBattleButton(true);
                    });
                }
            });
        }
    }

    public void OnChangeNamePressed()
    {
        ChangePopup.Open();
    }

    public void OnSettingPressed()
    {
        SettingPopup.Open();
    }

    public void OnPvEPressed()
    {
        // Looks up the stage after the last cleared one; nothing opens when GetStage returns null.
        var pveData = PvEData.GetStage(AccountManager.CurrentUser.PvEStageNo + 1);
        if (null != pveData)
        {
            SelectPvEPopup.Open(pveData, false);
        }
    }

    public void OnProfilePressed()
    {
        ProfilePopup.Open();
    }

    public void OnNamePressed()
    {
        ChangePopup.Open();
    }

    public void OnStarterPackPressed()
    {
        PackagePopup.Open();
    }

    public void OnShopChest1Pressed()
    {

    }

    public void OnShopChest2Pressed()
    {

    }

    public void OnShopChest3Pressed()
    {

    }

    public void OnGetMoreGoldPressed()
    {
        // Scrolls the lobby to page 0 and then the shop to its gold section; the gem handler does
        // the same for gems.
        UnityEventManager.TriggerIntEvent("PageScroll", 0);
        UIShopScroll.Instance.ScrollGold();
    }

    public void OnGetMoreGemPressed()
    {
        UnityEventManager.TriggerIntEvent("PageScroll", 0);
        UIShopScroll.Instance.ScrollGem();
    }

    public void OnGetMorePressed()
    {
        LifeRefillPopup.Open();
    }

    public void OnTestPressed()
    {
    }

    public void OnTest2Pressed()
    {
        CurrencyPopup.OpenGem();        
    }

    public void OnTestPvEPressed()
    {
        NewPvEPopup.Open();
    }

    /// <summary>
    /// Hides the action buttons of the selected team slot, then clears both static selections even
    /// when no slot was selected.
    /// </summary>
    public void ResetSwapActions()
    {
        if (null != UITeamSlot.Selected)
        {
            UITeamSlot.Selected.goButtons.SetActive(false);
        }
        UITeamSlot.Selected = null;
        UICreatureItem.Selected = null;
    }
}
