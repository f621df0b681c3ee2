/*
 * Fills a stage-info popup from PvE stage data and starts the stage when the player presses
 * battle. Open reloads the content and then shows the popup. ReloadInfo writes the reward, the
 * objective entries, the boss block and the team icons, and stores the stage in PvEData.Current
 * and its AI data in AiData.Current. OnBattlePressed uses the test flag kept by the last reload
 * and a one-shot guard that OnClose clears. Init records the start button's x position before any
 * reload moves it.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class SelectPvEPopup : BasePopup<SelectPvEPopup> {

    [Header("[ Stage Info ]")]
    public TextMeshProUGUI title;
    public TextMeshProUGUI desc;
    public TextMeshProUGUI reward;
    public TextMeshProUGUI team;
    public TextMeshProUGUI goal;
    public TextMeshProUGUI recommendLv;
    public TextMeshProUGUI bossName;
    public Image rewardIcon;

    public Image[] teamIcon;
    public Image[] teamAffinity;
    public UIPowerupIcon[] teamAbility;
    public TextMeshProUGUI[] teamLv;

    public GameObject goObjectives;
    public GameObject goBoss;
    public GameObject goReward;

    public GameObject goSetTeam;
    public GameObject goStart;

    public GameObject goObjectiveBacking;

    List<UICollection> _objectives = new List<UICollection>();
    /// <summary>
    /// Holds the test flag from the last Open. When true, OnBattlePressed skips the server and
    /// loads play directly.
    /// </summary>
    bool _bTest = false;

    /// <summary>
    /// Blocks a second start request; only OnClose clears it.
    /// </summary>
    bool _battlePressed;
    // The start button's x as the scene places it, restored for stages with the player's own team.
    float _startX;

    public AnimatedButton startButton;

    protected override void Init()
    {
        // This position is read once, before ReloadInfo can move goStart. A stage without a player
        // loadout moves the button to x 0, and a stage with one restores this value.
        _startX = goStart.transform.localPosition.x;
    }

    static public void Open(PvEData pData, bool bTest)
    {
        if (_popup != null) {
            _popup.ReloadInfo(pData, bTest);
            _popup.OpenPopup();
        }
    }

    void ReloadInfo(PvEData pData, bool bTest)
    {
        title.text = LocalizationData.Get(pData.title);
        desc.text = LocalizationData.Get(pData.desc);
        // This is the default goal label; DAMAGE and BATTLE objectives overwrite it below.
        goal.text = "Goals";

        _bTest = bTest;
        // Each reward overwrites the same icon and text, so when there are several rewards only
        // the last one shows.
        for (int i = 0; i < pData.item_rewards.Count; i++ ) {
            CreatureData cData = CreatureData.Get(pData.item_rewards[i].creature, 1);
            GameObject creatureGO = Resources.Load<GameObject>(cData.model2d);
            Debug.Log("SPRCREATURE = ",  creatureGO);
            if(creatureGO != null) {
                
                // The reward icon uses the Image sprite from the creature's 2D model prefab, set
                // as overrideSprite.
                rewardIcon.overrideSprite = creatureGO.GetComponent<Image>().sprite;
                    
            }
            reward.text = string.Format("{0}", cData.Title);
        }
        if(pData.item_rewards.Count == 0)
        {
            goReward.SetActive(false);
        }
        else
        {
            // The reward panel starts at zero scale at y = fOrg - 1500, with x reset to 0. For
            // example, with fOrg 200 it starts at -1300, waits 0.25 s, then rises to 200 over 0.5
            // s with an overshoot ease. Its scale snaps to one after 0.1 s.
            goReward.transform.localScale = Vector3.zero;
            float fOrg = goReward.transform.localPosition.y;
            goReward.transform.localPosition = Vector3.down * (-fOrg + 1500);
            goReward.SetActive(true);
            goReward.transform.DOLocalMoveY(fOrg, 0.5f).SetDelay(0.25f).SetEase(Ease.OutBack);
            goReward.transform.DOScale(Vector3.one, 0.0f).SetDelay(0.1f);
        }
        // The boss block stays hidden unless a BATTLE objective turns it on.
        goBoss.SetActive(false);

        PvEData.Current = pData;
        AiData.Current = pData.aiData;

        // Entries from the previous opening are destroyed first so the list does not grow with
        // each reload.
        for(int i = 0 ; i < _objectives.Count ; i ++)
        {
            Destroy(_objectives[i].gameObject);
        }
        _objectives.Clear();
        
        for(int i = 0 ; i < pData.objectives.Count ; i ++)
        {
            PvEObjective cObj = pData.objectives[i];
            // For every objective the backing is shown and the list is placed at y 250. DAMAGE
            // then hides the backing, and BATTLE also hides it and moves the list to (213, 256).
            goObjectiveBacking.SetActive(true);
            goObjectives.transform.localPosition = Vector3.up * 250;

            // One Collection prefab instance is added as a child of goObjectives for each
            // objective. An instance without a UICollection component is neither tracked nor
            // animated.
            GameObject goCollection = Util.AddChild(goObjectives, Resources.Load<GameObject>("Prefabs/UI/List/Collection"));
            UICollection cCollection = goCollection.GetComponent<UICollection>();
            if (cCollection != null) {
                if (cObj.objective.type == OBJECTIVE_TYPE.GEM) {
                    cCollection.icon.sprite = Configure.ItemSprite(cObj.objective.variable);
                } else if (cObj.objective.type == OBJECTIVE_TYPE.OBSTACLE) {
                    cCollection.icon.sprite = Configure.ObstacleSprite(cObj.objective.variable);
                } else if (cObj.objective.type == OBJECTIVE_TYPE.BLOCK) {
                    // BLOCK objectives take their icon from the sprite of the creature-attack
                    // prefab.
                    SpriteRenderer sRender = CachedResources.Load<SpriteRenderer>(HPData.GetAttackPrefab(ATTACK_TYPE.ATTACK_CREATURE1));
                    cCollection.icon.sprite = sRender.sprite;
                } else if (cObj.objective.type == OBJECTIVE_TYPE.POWERGEM_BOMB) {
                    cCollection.icon.sprite = Configure.PowerGemBombSprite();
                } else if (cObj.objective.type == OBJECTIVE_TYPE.POWERGEM_SWEEP) {
                    cCollection.icon.sprite = Configure.PowerGemSweepSprite();
                } else if (cObj.objective.type == OBJECTIVE_TYPE.DAMAGE) {
                    cCollection.icon.sprite = Configure.BlobSprite();
                    RectTransform RT = cCollection.icon.gameObject.GetComponent<RectTransform>();
                    RT.sizeDelta = Vector2.one * 300;
                    goal.text = "Remove Blight";
                    cCollection.count.transform.localPosition = new Vector3(80, -80, 0);
                    goObjectives.transform.localPosition = Vector3.up * 250;
                    goObjectiveBacking.SetActive(false);
                } else if (cObj.objective.type == OBJECTIVE_TYPE.BATTLE) {
                    // The boss name and level come from the first opposing creature, and its image
                    // is loaded from the model path with "_B" appended.
                    bossName.text = pData.oppCreatures[0].Title;
                    recommendLv.text = string.Format("Level {0}", pData.oppCreatures[0].level);
                    
                    GameObject creatureGO = Resources.Load<GameObject>(pData.oppCreatures[0].cData.model2d+"_B");
                    cCollection.icon.sprite = creatureGO.GetComponent<Image>().sprite;
                    cCollection.count.gameObject.SetActive(false);
                    RectTransform RT = cCollection.icon.gameObject.GetComponent<RectTransform>();
                    RT.sizeDelta = Vector2.one * 350;

                    // Negating the x scale mirrors the boss image horizontally.
                    RT.localScale = new Vector3(-RT.localScale.x, RT.localScale.y, RT.localScale.z);

                    goal.text = string.Empty;
                    goBoss.SetActive(true);
                    goObjectiveBacking.SetActive(false);
                    goObjectives.transform.localPosition = new Vector3(213, 256);
                }
                // SetInfo runs after the icon is chosen. Each entry then grows from zero, starting
                // 0.3 s later than the one before, so entry 0 starts at 0.3 s and entry 2 at 0.9
                // s.
                cCollection.SetInfo(cObj.objective.type, cObj.objective.variable, cObj.objective.color, cObj.count);
                cCollection.transform.localScale = Vector3.zero;
                _objectives.Add(cCollection);
                cCollection.transform.DOScale(Vector3.one, 0.5f).SetDelay(0.3f + i * 0.3f).SetEase(Ease.OutBack);
            }
        }
        // The team defaults to the user's own teams and is replaced by the stage's local creatures
        // when the stage has no player loadout.
        List<UserCreature> lUser = AccountManager.CurrentUser.GetTeams();
        
        // Fit buttons
        float fY = goStart.transform.localPosition.y;
        // Without a player loadout, the stage supplies a fixed team, the start button is centred,
        // and the set-team button is hidden.
        if (!pData.player_loadout) {
            goStart.transform.localPosition = new Vector3(0, fY, 0);
            lUser = pData.localCreatures;
            if (lUser.Count > 0) {
                team.text = "My Team";
            } else {
                team.text = "My Team\n\n\nNo Creatures Yet";
            }
            goSetTeam.SetActive(false);
        } else {
            goStart.transform.localPosition = new Vector3(_startX, fY, 0);
            team.text = "My Team";
            goSetTeam.SetActive(true);
            Debug.Log("UNLOCKED CREATURES :" + AccountManager.CurrentUser.GetUnlockedCreatureCnt());
            // The set-team button appears only when more than two creatures are unlocked, which
            // overrides the SetActive(true) above.
            if (AccountManager.CurrentUser.GetUnlockedCreatureCnt() > 2) {
                goSetTeam.SetActive(true);
            } else {
                goSetTeam.SetActive(false);
            }
        }
       
        // Slot i shows creature i's icon, affinity, level and active ability. When no affinity
        // sprite is found, the slot keeps its earlier one.
        for (int i = 0; i < lUser.Count; i ++) {
            
            CreatureData cCreature = lUser[i].cData;
            if (cCreature != null) {
      
                SpriteRenderer sRender = Resources.Load<SpriteRenderer>(cCreature.icon);
                teamIcon[i].sprite = sRender.sprite;
                Sprite sIcon = Configure.DataToSprite(cCreature.type);
                if (sIcon != null) {
                    teamAffinity[i].sprite = sIcon;
                }
                teamLv[i].text = string.Format("{0}", cCreature.level);
                PowerUpData puData = PowerUpData.Get(cCreature.active);
                if (puData != null) {
                    Image puBG = Resources.Load<Image>(puData.iconBg);
                    Image puSym = Resources.Load<Image>(puData.iconSymbol);
                    teamAbility[i].powerupName = puData.name;
                    teamAbility[i].iconBG.overrideSprite = puBG.sprite;
                    teamAbility[i].icon.overrideSprite = puSym.sprite;
                }
            }
        }
        // The icons are laid out by team size. One icon is centred, two sit at x ±110, and three
        // sit at -220, 0 and +220.
        switch (lUser.Count) {
        case 0:
            teamIcon[0].gameObject.SetActive(false);
            teamIcon[1].gameObject.SetActive(false);
            teamIcon[2].gameObject.SetActive(false);
            break;
        case 1:
            teamIcon[0].transform.localPosition = Vector3.zero;
            teamIcon[0].gameObject.SetActive(true);
            teamIcon[1].gameObject.SetActive(false);
            teamIcon[2].gameObject.SetActive(false);
            break;
        case 2:
            teamIcon[0].transform.localPosition = Vector3.left * 110;
            teamIcon[0].gameObject.SetActive(true);
            teamIcon[1].transform.localPosition = Vector3.right * 110;
            teamIcon[1].gameObject.SetActive(true);
            teamIcon[2].gameObject.SetActive(false);
            break;
        case 3:
            teamIcon[0].transform.localPosition = Vector3.left * 220;
            teamIcon[0].gameObject.SetActive(true);
            teamIcon[1].transform.localPosition = Vector3.zero;
            teamIcon[1].gameObject.SetActive(true);
            teamIcon[2].transform.localPosition = Vector3.right * 220;
            teamIcon[2].gameObject.SetActive(true);
            break;
        }

    }

    protected override void OnClose()
    {
        base.OnClose();
        // Clearing the guard lets the next opening start a stage again.
        _battlePressed = false;
    }

    public void OnTeamPressed()
    {
        ClosePopup();
        // After closing, this raises the PageScroll int event with value 1.
        UnityEventManager.TriggerIntEvent("PageScroll", 1);
    }

    /// <summary>
    /// Gives static callers a way to press battle on the shared popup instance.
    /// </summary>
    static public void FTUEBattlePressed()
    {
        _popup.OnBattlePressed();
    }

    public void OnBattlePressed()
    {
        if (_battlePressed) return;
        _battlePressed = true;
        if (_bTest)
        {
            SceneLoading.MovePlayPVE(true);
        }
        else
        {
            // GO TO THE SERVER!
            ApiSender.Instance.P_USER_START_PVE_STAGE(recv => {
                // On a network error, a heart is consumed locally: if that succeeds the stage
                // starts, otherwise the refill popup opens. A not-enough-heart code opens the
                // refill popup, and any other code starts the stage.
                if ((int)recv["errno"].n == ReturnCode.ERR_NETWORK)
                {
                    if (AccountManager.CurrentUser.ConsumeHeart())
                    {
                        SceneLoading.MovePlayPVE(false);
                    }
                    else
                    {
                        ClosePopup();
                        LifeRefillPopup.Open();
                    }
                }
                else if ((int)recv["errno"].n == ReturnCode.ERR_USER_NOT_ENOUGH_HEART)
                {
                    ClosePopup();
                    LifeRefillPopup.Open();
                }
                else
                {
                    SceneLoading.MovePlayPVE(false);
                }
            });
        }        
    }
}
