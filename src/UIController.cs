/*
 * Drives the match HUD for a gem-matching battle that runs either as a duel against an opponent or
 * as a puzzle level with objectives. The central display is a shared HP bar whose fill is the
 * local character's current HP divided by both characters' maximum HP combined, capped at 1, with
 * a cursor placed at that fraction of the cursor base width. Damage arrives in two stages:
 * AddDamage and AddOppDamage accumulate pending amounts and preview them on an expected bar, then
 * UpdateOpponentHP and UpdateLocalHP fly the damage text to the cursor, clear the pending totals
 * and settle both bars. SetToStartPosition records home positions that Show and ActivateMinimap
 * later tween back to, so it must run first. A 0.1-second repeating timer formats the clock,
 * raises warnings and reports wins or losses when the level or the time ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Static members reach the scene's instance through the inherited _instance field, so they need
/// that instance to exist before they are called.
/// </summary>
public class UIController : SceneSingleton<UIController>
{
    /// <summary>
    /// Written only by UpdateMinimap; being static, the value is shared rather than held per
    /// instance.
    /// </summary>
    public static bool IsMinimapOpen = false;
    public GameObject goCreatures = null;

    /// <summary>
    /// Both characters are assigned in Init, and most HP, defense and damage methods read them, so
    /// Init has to run before those methods.
    /// </summary>
    private SproutCharacter _localChar = null;
    private SproutCharacter _oppChar = null;
    [Header("[ Local ]")]
    public TextMeshProUGUI myName = null;
    public GameObject goLocalTeamSlot = null;
    /// <summary>
    /// Init indexes this array and newOppTeamSlots from 0 to 2, so each needs at least three slots.
    /// </summary>
    public UINewTeamSlot[] newLocalTeamSlots = null;
    public Image localHPBar = null;
    public Image localCursorIcon = null;
    public RectTransform localHPCursor = null;
    public RectTransform newAbilitySlots = null;

    public TextMeshProUGUI localDefense = null;
    public TextMeshProUGUI localDefenseTip = null;
    public GameObject goLocalBarrier = null;
    public GameObject goLocalBarrierInactive = null;
    /// <summary>
    /// Second fill layer that shows where the HP bar will land once pending damage is applied;
    /// UpdateExpectedBar decides which of the two bars leads.
    /// </summary>
    public Image expectedHPBar = null;

    [Header("[ OverTime ]")]
    public RectTransform rectHPBar = null;
    public RectTransform rectLocalHPBar = null;
    public RectTransform rectCursorBase = null;
    public GameObject goLocalHistory = null;
    public GameObject goLocalOverTime = null;
    public GameObject goOppOverTime = null;

    [Header("[ Opponent ]")]
    public TextMeshProUGUI enemyName = null;
    public GameObject goOppTeamSlot = null;
    public UINewTeamSlot[] newOppTeamSlots = null;
    public RectTransform newOppSlots = null;

    public TextMeshProUGUI oppDefense = null;
    public TextMeshProUGUI oppDefenseTip = null;
    public Image oppHPBar = null;
    public GameObject goOppBarrier = null;
    public GameObject goOppBarrierInactive = null;
    public GameObject goOppDefense = null;
    public GameObject goOppHistory = null;

    [Header("[ Top UI ]")]
    public GameObject goMinimap = null;
    public GameObject goMinimapMove = null;
    public GameObject goMinimapBG = null;
    public GameObject goMinimapOpen = null;
    public GameObject goOverTimeIcon = null;
    public GameObject goPause = null;
    public TextMeshProUGUI minimapTitle = null;
    public GameObject goPlayerNameBanner = null;
    /// <summary>
    /// Home Y positions recorded by SetToStartPosition; Show and ActivateMinimap tween back to
    /// them, so they hold 0 until SetToStartPosition has run.
    /// </summary>
    public float fNameBannerPositionY = 0.0f;
    public float fMinimapPositionY = 0.0f;

    [Header("[ Chat UI ]")]
    public GameObject goChat = null;
    public GameObject goDialog = null;
    public TextMeshProUGUI dialogText = null;

    [Header("[ TeamSlot Tween ]")]
    public TweenPosition[] twMyTeam = null;
    public TweenPosition[] twOppTeam = null;
    [Header("[ Text ]")]
    public GameObject goTextDock = null;

    [Header("[ Damage ]")]
    public TextMeshProUGUI localDamageText = null;
    public TextMeshProUGUI oppDamageText = null;
    public TextMeshProUGUI localComboText = null;
    public TextMeshProUGUI finalBlowText = null;
    public GameObject fxDamage = null;
    public GameObject fxDamageBlast = null;
    public GameObject fxDamage_opp = null;
    public GameObject fxDamageBlast_opp = null;
    /// <summary>
    /// Pool of floating damage labels; a disabled label counts as free, and AddDamage reuses the
    /// first free one.
    /// </summary>
    public TextMeshProUGUI[] cachedDamages = null;
    public GameObject goDamage = null;

    [Header("[ Etc ]")]
    public GameObject goDefense = null;

    [Header("[ Defense Tween ]")]
    public TweenPosition[] twLocalDefense;
    public TweenPosition[] twOppDefense;

    [Header("[ SeeSaw / Puzzle ]")]
    public GameObject goSeeSaw = null;
    public GameObject goPuzzle = null;

    [Header("[ For Puzzle ]")]
    public GameObject goCollection = null;
    public GameObject goMoves = null;
    public TextMeshProUGUI limitText = null;
    public TextMeshProUGUI movesText = null;
    public TextMeshProUGUI timesText = null;
    public GameObject goObjectives = null;
    /// <summary>
    /// Filled by AddObjectives in objective order; GetObjectiveDamage treats index 0 as the damage
    /// objective.
    /// </summary>
    public List<UICollection> collections = new List<UICollection>();

    public const float MAX_BAR_WIDTH = 930f;
    private float _InitLocalHPRate = 0.0f;
    private bool teamSlotExpanded = true;
    /// <summary>
    /// Set when the clock starts in a timed level or when a move is counted, and passed to the
    /// pause popup.
    /// </summary>
    private bool _pveStarted = false;
    /// <summary>
    /// The _timerWarning and _movesWarning flags make each red blinking loop start once; CloseTimer
    /// checks them to kill the loop and restore white.
    /// </summary>
    private bool _timerWarning = false;
    /// <summary>
    /// Raw pending damage for each side, added up by AddDamage and AddOppDamage and cleared by
    /// RunLocalDamage and RunOppDamage; their difference drives the expected bar.
    /// </summary>
    private int _accumDamage = 0;
    private int _accumOppDamage = 0;
    private bool _movesWarning = false;

    /// <summary>
    /// Last logged debug message, kept so an immediate repeat can be dropped.
    /// </summary>
    private string _prevDebugStr = string.Empty;

    public UIController()
    {
    }

    /// <summary>
    /// Only acts in a seesaw duel. It enables the opponent camera and hides that stage's background
    /// so the minimap shows the opponent board, and it hides the pause button.
    /// </summary>
    public static void ActivateMinimap()
    {
        if (ZenbeVik.IsSeeSawDuel == false)
            return;

        OpponentStage.Instance.aiCam.enabled = true;
        OpponentStage.Instance.goBackground.SetActive(false);
        _instance.goMinimap.transform.localScale = Vector3.zero;
        _instance.goMinimap.SetActive(true);
        // The minimap pops from zero to double size in 0.5 s; the delayed tweens below start after
        // 2.3 s, once the pop is done, shrinking it to normal while sliding it to the recorded
        // fMinimapPositionY.
        _instance.goMinimap.transform.DOScale(Vector3.one * 2.0f, 0.5f).SetEase(Ease.OutExpo);
        _instance.goMinimap.transform.DOScale(Vector3.one, 0.5f).SetDelay(2.3f).SetEase(Ease.OutQuart);
        _instance.goMinimap.transform.DOLocalMoveY(_instance.fMinimapPositionY, 0.5f).SetDelay(2.3f).SetEase(Ease.OutQuart);
        _instance.goPause.SetActive(false);
    }

    /// <summary>
    /// Reverses only the camera and the minimap visibility; the opponent background is not re-shown
    /// here.
    /// </summary>
    public static void DeActivateMinimap()
    {
        if (ZenbeVik.IsSeeSawDuel == false)
            return;

        OpponentStage.Instance.aiCam.enabled = false;
        _instance.goMinimap.SetActive(false);
    }

    public static void HideUI()
    {
        _instance.gameObject.SetActive(false);
    }

    /// <summary>
    /// Under a Canvas, the last sibling draws on top of its siblings and the first draws beneath
    /// them.
    /// </summary>
    public void Front()
    {
        transform.SetAsLastSibling();
    }

    public void Back()
    {
        transform.SetAsFirstSibling();
    }

    public void AddMessage(string msg)
    {
        goDialog.SetActive(true);
        dialogText.text = msg;
        // A pending hide of an earlier message is cancelled, so each message shows 3 seconds.
        CancelInvoke("HideMessage");
        Invoke("HideMessage", 3f);
    }
    void HideMessage()
    {
        goDialog.SetActive(false);
    }

    /// <summary>
    /// Only consecutive duplicates are dropped: "A" then "A" logs once, but "A", "B", "A" logs
    /// three times.
    /// </summary>
    public void AddDebug(string msg)
    {
        if (_prevDebugStr.Equals(msg))
            return;

        _prevDebugStr = msg;
        Debug.LogWarning(msg);
    }

    /// <summary>
    /// Runs from the singleton base and keeps both mode panels and the damage display hidden until
    /// Show picks the mode.
    /// </summary>
    protected override void OnInit()
    {
        goSeeSaw.SetActive(false);
        goPuzzle.SetActive(false);
        goDamage.SetActive(false);
    }

    public void Init(SproutCharacter localChar, SproutCharacter oppChar)
    {
        _localChar = localChar;
        _oppChar = oppChar;
        myName.text = AccountManager.CurrentUser.UserName;
        enemyName.text = oppChar.userName;

        // The bar fill is the local share of combined maximum HP. For example, local current 800
        // with totals 1000 and 1000 gives 800 / 2000 = 0.4, and the cursor moves to 0.4 times the
        // base width with a zero-length tween.
        float localHPRate = Mathf.Min(1f, (1f * _localChar.CurrentTotalHp) / (_localChar.TotalHp + _oppChar.TotalHp));
        localHPBar.fillAmount = localHPRate;
        expectedHPBar.fillAmount = localHPRate;
        localHPCursor.DOAnchorPosX(rectCursorBase.sizeDelta.x * localHPRate, 0f);

        // Walks the slots from 2 down to 0. A slot past the character's creature count is hidden,
        // and a filled slot gets hpPosition 3 − i, so slot 0 gets 3 and slot 2 gets 1. A creature
        // with null data leaves its slot unchanged.
        for (int i = 2; i >= 0; i--)
        {
            if (i >= localChar.userCreatures.Count)
            {
                newLocalTeamSlots[i].gameObject.SetActive(false);
            }
            else
            {
                CreatureData cData = localChar.userCreatures[i].cData;
                if (cData != null)
                {
                    newLocalTeamSlots[i].SetCreature(cData, true);

                    newLocalTeamSlots[i].hpPosition = 3 - i;
                }
            }

            // Outside a duel every opponent slot is hidden, whatever creatures the opponent has.
            if (ZenbeVik.IsSeeSawDuel == false)
            {
                newOppTeamSlots[i].gameObject.SetActive(false);
            }
            else
            {
                if (i >= oppChar.userCreatures.Count)
                {
                    newOppTeamSlots[i].gameObject.SetActive(false);
                }
                else
                {
                    CreatureData cData = oppChar.userCreatures[i].cData;
                    if (cData != null)
                    {
                        newOppTeamSlots[i].SetCreature(cData, false);

                        newOppTeamSlots[i].hpPosition = 3 - i;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores the panel's layout position, then starts the panel far to the left at double scale.
    /// It slides horizontally using the curve from its TweenPosition component, and the objective
    /// icons are added only when that slide finishes. After 1.5 s LeanTween shrinks it to normal
    /// scale and moves it back to the stored position. With a single objective the row is centered.
    /// </summary>
    public void InitObjectives()
    {
        Vector3 toPosition = new Vector3(goObjectives.transform.localPosition.x, goObjectives.transform.localPosition.y, 0.0f);
        goObjectives.SetActive(true);
        goObjectives.transform.localPosition = new Vector3(-1500, -500, 0.0f);
        goObjectives.transform.localScale = Vector3.one * 2.0f;
        TweenPosition tween = goObjectives.GetComponent<TweenPosition>();
        if (PvEData.Current.objectives.Count == 1)
        {
            HorizontalLayoutGroup layout = goCollection.GetComponent<HorizontalLayoutGroup>();
            layout.childAlignment = TextAnchor.MiddleCenter;
        }

        goObjectives.transform.DOLocalMoveX(this.transform.localPosition.x, 0.5f).SetEase(tween.animationCurve).OnComplete(() => {
            StartCoroutine(AddObjectives());
        });
        LeanTween.scale(goObjectives, Vector3.one, 0.5f).setDelay(1.5f);
        LeanTween.moveLocal(goObjectives, toPosition, 0.5f).setDelay(1.5f);
    }

    /// <summary>
    /// Adds one icon per objective with a 0.2 s wait before each, so three objectives take 0.6 s of
    /// waits. Each icon's sprite is chosen by objective type. A prefab without UICollection stays
    /// in place but is not added to collections.
    /// </summary>
    private IEnumerator AddObjectives()
    {
        int i = 0;
        while (i < PvEData.Current.objectives.Count)
        {
            yield return new WaitForSeconds(0.2f);
            PvEObjective pveObj = PvEData.Current.objectives[i];
            GameObject obj = Util.AddChild(goCollection, Resources.Load<GameObject>("Prefabs/UI/List/Collection"));
            UICollection collection = obj.GetComponent<UICollection>();
            if (collection != null)
            {
                if (pveObj.objective.type == OBJECTIVE_TYPE.GEM)
                {
                    collection.icon.sprite = Configure.ItemSprite(pveObj.objective.variable);
                }
                else if (pveObj.objective.type == OBJECTIVE_TYPE.OBSTACLE)
                {
                    collection.icon.sprite = Configure.ObstacleSprite(pveObj.objective.variable);
                }
                else if (pveObj.objective.type == OBJECTIVE_TYPE.BLOCK)
                {
                    SpriteRenderer attackPrefab = CachedResources.Load<SpriteRenderer>(HPData.GetAttackPrefab(ATTACK_TYPE.ATTACK_CREATURE1));
                    collection.icon.sprite = attackPrefab.sprite;
                }
                else if (pveObj.objective.type == OBJECTIVE_TYPE.POWERGEM_BOMB)
                {
                    collection.icon.sprite = Configure.PowerGemBombSprite();
                }
                else if (pveObj.objective.type == OBJECTIVE_TYPE.POWERGEM_SWEEP)
                {
                    collection.icon.sprite = Configure.PowerGemSweepSprite();
                }
                else if (pveObj.objective.type == OBJECTIVE_TYPE.DAMAGE)
                {
                    // The damage objective uses a larger icon, 200 units square, lifted by 20,
                    // with its count and completion marks moved to the lower right.
                    collection.icon.sprite = Configure.BlobSprite();
                    RectTransform rectTransform = collection.icon.gameObject.GetComponent<RectTransform>();
                    rectTransform.sizeDelta = Vector2.one * 200f;
                    collection.icon.transform.localPosition = Vector2.up * 20f;
                    collection.count.transform.localPosition = new Vector3(50f, -30f, 0f);
                    collection.goCompleted.transform.localPosition = new Vector3(50f, -30f, 0f);
                }

                int nCount = pveObj.count;
                // Block objectives show the character's current attack block count instead of the
                // configured count.
                if (pveObj.objective.type == OBJECTIVE_TYPE.BLOCK)
                {
                    nCount = _localChar.CurrentAttackBlock;
                }
                collection.SetInfo(pveObj.objective.type, pveObj.objective.variable, pveObj.objective.color, nCount);
                collection.transform.localScale = Vector3.zero;

                collections.Add(collection);
                // Each icon starts at scale zero and pops in after 0.3 × i seconds, counted from
                // its own creation, which adds to the 0.2 s waits.
                collection.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).SetDelay(0.3f * i);
            }

            i++;
        }
    }

    public UICollection GetObjective(int index)
    {
        // Out-of-range indexes give null rather than an exception.
        if (index < 0 || index >= collections.Count)
            return null;

        return collections[index];
    }

    /// <summary>
    /// Returns the first incomplete objective the item counts toward: a gem objective of the same
    /// color, a sweep objective for a row or column power gem, or a bomb objective for a bomb power
    /// gem. Completed matches are skipped so a later objective of the same kind can take over; null
    /// when none match.
    /// </summary>
    public UICollection GetObjective(Item item)
    {
        for (int i = 0; i < collections.Count; i++)
        {
            if (collections[i].objType == OBJECTIVE_TYPE.GEM && collections[i].color == item.color)
            {
                if (collections[i].IsCompleted == false)
                    return collections[i];
            }
            
            if (collections[i].objType == OBJECTIVE_TYPE.POWERGEM_SWEEP && (item.IsColPowerGem() || item.IsRowPowerGem()))
            {
                if (collections[i].IsCompleted == false)
                    return collections[i];
            }

            if (collections[i].objType == OBJECTIVE_TYPE.POWERGEM_BOMB && item.IsBombPowerGem())
            {
                if (collections[i].IsCompleted == false)
                    return collections[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first incomplete block objective in list order.
    /// </summary>
    public UICollection GetObjective(HPBlock block)
    {
        for (int i = 0; i < collections.Count; i++)
        {
            if (collections[i].objType == OBJECTIVE_TYPE.BLOCK)
            {
                if (collections[i].IsCompleted == false)
                    return collections[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Only the first objective is checked. Null when the list is empty or that objective is
    /// complete.
    /// </summary>
    public UICollection GetObjectiveDamage()
    {
        if (collections.Count == 0)
            return null;

        if (collections[0].IsCompleted == false)
            return collections[0];

        return null;
    }

    /// <summary>
    /// Obstacle objectives match by obstacle kind; the first incomplete one wins.
    /// </summary>
    public UICollection GetObjective(Obstacle obs)
    {
        for (int i = 0; i < collections.Count; i++)
        {
            if (collections[i].objType == OBJECTIVE_TYPE.OBSTACLE && collections[i].itemType == obs.obstacle)
            {
                if (collections[i].IsCompleted == false)
                    return collections[i];
            }
        }

        return null;
    }

    /// <summary>
    /// False while the objectives panel is inactive. Once it is active, an empty list counts as
    /// complete because no entry fails.
    /// </summary>
    public bool IsLevelCompleted()
    {
        if (goObjectives.activeInHierarchy == false)
            return false;

        for (int i = 0; i < collections.Count; i++)
        {
            if (collections[i].IsCompleted == false)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Outside a duel the puzzle panel is shown with either a moves count or a time label,
    /// depending on the limit type; a duel shows the seesaw panel. The damage display then pops in,
    /// the banner slides to its recorded Y, and the team slot tweens play forward. PvE levels add
    /// objectives, and the defense display is refreshed last.
    /// </summary>
    public void Show()
    {
        if (ZenbeVik.IsSeeSawDuel == false)
        {
            goSeeSaw.SetActive(false);
            goPuzzle.SetActive(true);

            if (ZenbeVik.LimitType == LIMIT_TYPE.TURN)
            {
                timesText.gameObject.SetActive(false);
                movesText.gameObject.SetActive(true);
                limitText.text = "Moves Left";
                movesText.text = string.Format("{0}", ZenbeVik.MovesLeft);
            }
            else if (ZenbeVik.LimitType == LIMIT_TYPE.TIME)
            {
                limitText.text = "Time Left";
                movesText.gameObject.SetActive(false);
                timesText.gameObject.SetActive(true);
            }
        }
        else
        {
            goSeeSaw.SetActive(true);
            goPuzzle.SetActive(false);
        }

        goDamage.transform.localScale = Vector3.zero;
        goDamage.SetActive(true);
        goDamage.transform.DOScale(Vector3.one, 1.0f).SetEase(Ease.OutQuart);

        goPlayerNameBanner.SetActive(true);
        goPlayerNameBanner.transform.DOLocalMoveY(fNameBannerPositionY, 1.0f).SetEase(Ease.OutQuart);

        goLocalTeamSlot.SetActive(true);
        foreach (TweenPosition teamTween in twMyTeam)
        {
            if ( teamTween != null )
                teamTween.PlayForward();
        }

        goOppTeamSlot.SetActive(true);
        foreach (TweenPosition teamTween in twOppTeam)
        {
            if ( teamTween != null )
                teamTween.PlayForward();
        }

        if ( ZenbeVik.IsPvE )
        {
            InitObjectives();
        }

        ReloadDefense();
    }

    /// <summary>
    /// Plays the slot tweens backward. The opponent slot object is deactivated at once, while the
    /// local slot stays active as its tween reverses.
    /// </summary>
    public void Hide()
    {
        foreach (TweenPosition teamTween in twMyTeam)
        {
            if (teamTween != null)
                teamTween.PlayReverse();
        }

        goOppTeamSlot.SetActive(false);
        foreach (TweenPosition teamTween in twOppTeam)
        {
            if (teamTween != null)
                teamTween.PlayReverse();
        }
    }

    /// <summary>
    /// Slides the moves panel to anchored X 0 over 0.5 s; duels skip it.
    /// </summary>
    public void RunMoves()
    {
        if (ZenbeVik.IsSeeSawDuel == true)
            return;

        goMoves.SetActive(true);

        RectTransform rect = goMoves.GetComponent<RectTransform>();
        rect.DOAnchorPosX(0f, 0.5f);
    }

    /// <summary>
    /// Records the layout Y of the minimap and the name banner, then offsets them, the minimap 300
    /// down and the banner 400 up, with zero-length tweens, so later tweens can return them to
    /// layout. Run it while both are at their layout positions; a second call before they return
    /// would record the offset spots as home.
    /// </summary>
    public void SetToStartPosition()
    {
        goMinimap.SetActive(false);
        fMinimapPositionY = goMinimap.transform.localPosition.y;
        Debug.Log(fMinimapPositionY);
        goMinimap.transform.DOLocalMoveY(fMinimapPositionY - 300, 0f);

        goDamage.SetActive(false);

        goPlayerNameBanner.SetActive(false);
        fNameBannerPositionY = goPlayerNameBanner.transform.localPosition.y;
        Debug.Log(fNameBannerPositionY);
        goPlayerNameBanner.transform.DOLocalMoveY(fNameBannerPositionY + 400f, 0f);

        // Resets every team and defense tween to its start so that Show and ReloadDefense play
        // them forward from there.
        goLocalTeamSlot.SetActive(false);
        foreach (TweenPosition teamTween in twMyTeam)
        {
            if (teamTween != null)
                teamTween.ResetToBeginning();
        }

        goOppTeamSlot.SetActive(false);
        foreach (TweenPosition teamTween in twOppTeam)
        {
            if (teamTween != null)
                teamTween.ResetToBeginning();
        }

        goCreatures.SetActive(true);

        goDefense.SetActive(false);
        foreach (TweenPosition twTween in twLocalDefense)
        {
            if (twTween != null)
                twTween.ResetToBeginning();
        }

        foreach (TweenPosition twTween in twOppDefense)
        {
            if (twTween != null)
                twTween.ResetToBeginning();
        }
    }

    /// <summary>
    /// Outside a duel it tints the HP bar and hides the barrier and opponent defense displays.
    /// Single seesaw play then shows the local defense number, and other modes hide the whole
    /// defense group. In a duel both defense panels slide in with their values and "{name}'s
    /// defense" tips.
    /// </summary>
    public void ReloadDefense()
    {
        if (ZenbeVik.IsSeeSawDuel == false)
        {
            Image imgComp = rectHPBar.gameObject.GetComponent<Image>();
            imgComp.color = new Color(0.35f, 0.32f, 0.6f);

            goLocalBarrier.SetActive(false);
            goLocalBarrierInactive.SetActive(false);
            goOppBarrier.SetActive(false);
            goOppBarrierInactive.SetActive(false);

            goOppDefense.SetActive(false);
            oppDefense.gameObject.SetActive(false);

            if (ZenbeVik.IsSeeSawSingle)
            {
                localDefense.text = _localChar.CurrentDefense.ToString();
            }
            else
            {
                goDefense.SetActive(false);
            }
        }
        else
        {
            goDefense.SetActive(true);

            ShowLocalDefense();
            ShowOppDefense();

            localDefense.text = _localChar.CurrentDefense.ToString();
            localDefenseTip.text = string.Format("{0}'s defense", _localChar.CurrentCreatureName);

            oppDefense.text = _oppChar.CurrentDefense.ToString();
            oppDefenseTip.text = string.Format("{0}'s defense", _oppChar.CurrentCreatureName);
        }
    }

    /// <summary>
    /// The show and hide methods play the matching defense tweens forward or backward, skipping
    /// null entries.
    /// </summary>
    public void ShowLocalDefense()
    {
        foreach (TweenPosition twTween in twLocalDefense)
        {
            if (twTween != null)
                twTween.PlayForward();
        }
    }

    public void ShowOppDefense()
    {
        foreach (TweenPosition twTween in twOppDefense)
        {
            if (twTween != null)
                twTween.PlayForward();
        }
    }

    public void HideLocalDefense()
    {
        foreach (TweenPosition twTween in twLocalDefense)
        {
            if (twTween != null)
                twTween.PlayReverse();
        }
    }

    public void HideOppDefense()
    {
        foreach (TweenPosition twTween in twOppDefense)
        {
            if (twTween != null)
                twTween.PlayReverse();
        }
    }

    /// <summary>
    /// Slides the panel out, swaps the number while it is hidden, and slides it back in after 1 s.
    /// Invoke finds ShowLocalDefense by its string name, so the string must match the method name;
    /// the same holds in ReloadOppDefense.
    /// </summary>
    public void ReloadLocalDefense()
    {
        HideLocalDefense();
        localDefense.text = _localChar.CurrentDefense.ToString();
        Invoke("ShowLocalDefense", 1.0f);
    }

    public void ReloadOppDefense()
    {
        HideOppDefense();
        oppDefense.text = _oppChar.CurrentDefense.ToString();
        Invoke("ShowOppDefense", 1.0f);
    }

    /// <summary>
    /// Looks up the power-up by type and adds a history entry under the local history row. The icon
    /// is loaded as an Image prefab from the data's iconSymbol path, and its sprite overrides the
    /// entry's icon; if nothing loads there, the entry keeps its prefab icon.
    /// </summary>
    public void AddLocalHistory(int nPowerupType)
    {
        PowerUpData data = PowerUpData.GetByType(nPowerupType);
        GameObject history = Util.AddChild(goLocalHistory, Resources.Load<GameObject>("Prefabs/UI/List/ActiveHistoryItem") );
        UIHistoryItem historyItem = history.GetComponent<UIHistoryItem>();
        if (historyItem != null)
        {
            Image iconImage = Resources.Load<Image>(data.iconSymbol);
            if (iconImage != null)
            {
                historyItem.icon.overrideSprite = iconImage.sprite;
            }
        }
    }

    /// <summary>
    /// Same as AddLocalHistory, but the entry goes under the opponent's history row.
    /// </summary>
    public void AddOppHistory(int nPowerupType)
    {
        PowerUpData data = PowerUpData.GetByType(nPowerupType);
        GameObject history = Util.AddChild(goOppHistory, Resources.Load<GameObject>("Prefabs/UI/List/ActiveHistoryItem"));
        UIHistoryItem historyItem = history.GetComponent<UIHistoryItem>();
        if (historyItem != null)
        {
            Image iconImage = Resources.Load<Image>(data.iconSymbol);
            if (iconImage != null)
            {
                historyItem.icon.overrideSprite = iconImage.sprite;
            }
        }
    }

    /// <summary>
    /// Formats the starting time as minutes and zero-padded seconds: 125.7 s gives (int)(125.7 /
    /// 60) = 2 and 125 % 60 = 5, so "2:05". A duel writes the minimap title from the duel time;
    /// otherwise the puzzle time label shows the PvE time.
    /// </summary>
    public void InitTimer()
    {
        float nTime = 0.0f;
        if (ZenbeVik.IsSeeSawDuel == true)
        {
            nTime = ZenbeVik.DuelPlayTimeLeft;

            minimapTitle.text = string.Format("{0}:{1:D2}", (int)(nTime / 60f), ((int)nTime % 60));
        }
        else
        {
            nTime = ZenbeVik.PvETimeLeft;

            timesText.text = string.Format("{0}:{1:D2}", (int)(nTime / 60f), ((int)nTime % 60));
        }
    }

    /// <summary>
    /// Same format as InitTimer, but both branches read the current remaining time.
    /// </summary>
    public void SetTimer()
    {
        float nTime = 0.0f;
        if (ZenbeVik.IsSeeSawDuel == true)
        {
            nTime = ZenbeVik.CurrentTimeLeft;

            minimapTitle.text = string.Format("{0}:{1:D2}", (int)(nTime / 60f), ((int)nTime % 60));
        }
        else
        {
            nTime = ZenbeVik.CurrentTimeLeft;
            timesText.text = string.Format("{0}:{1:D2}", (int)(nTime / 60f), ((int)nTime % 60));
        }
    }

    /// <summary>
    /// Marks a timed level as started and calls RunTimer at once and every 0.1 s after that. Each
    /// call adds another repetition; CloseTimer's CancelInvoke stops all of them.
    /// </summary>
    public void StartTimerUpdate()
    {
        if (ZenbeVik.LimitType == LIMIT_TYPE.TIME)
        {
            _pveStarted = true;
        }

        InvokeRepeating("RunTimer", 0f, 0.1f);
    }

    /// <summary>
    /// Stops the ticks and, where a warning blink was started, kills that looping color tween
    /// without completing it and sets the text back to white.
    /// </summary>
    public void CloseTimer()
    {
        CancelInvoke("RunTimer");

        if (_movesWarning == true)
        {
            movesText.DOKill(false);
            movesText.color = Color.white;
        }

        if (_timerWarning == true)
        {
            timesText.DOKill(false);
            timesText.color = Color.white;
        }
    }

    /// <summary>
    /// Writes the clock to both the minimap title and the puzzle label on every tick. Below 20 s it
    /// starts one endless red blink on the time label.
    /// </summary>
    void RunTimer()
    {
        float nTime = ZenbeVik.CurrentTimeLeft;
        minimapTitle.text = string.Format("{0}:{1:D2}", (int)(nTime / 60f), ((int)nTime % 60));
        timesText.text = string.Format("{0}:{1:D2}", (int)(nTime / 60f), ((int)nTime % 60));

        if (_timerWarning == false && nTime < 20f)
        {
            timesText.DOColor(new Color(1f, 0f, 0f), 0.5f).SetLoops(-1, LoopType.Yoyo);
            _timerWarning = true;
        }

        // In timed levels a completed level reports a player win, and otherwise running out of
        // time reports SendPlayerWinAI. The check repeats on every tick; CloseTimer is what ends
        // the ticks after a result.
        if (ZenbeVik.LimitType == LIMIT_TYPE.TIME)
        {
            if (PlayStage.Instance.IsLevelCompleted())
            {
                NetworkSender.SendPlayerWin();
            }
            else if (ZenbeVik.IsTimeOver)
            {
                NetworkSender.SendPlayerWinAI();
            }
        }

        // When duel time runs out, whoever holds more than half the shared bar wins: a fill of 0.6
        // wins and 0.4 loses, and at exactly 0.5 the lower charId wins. During overtime the
        // markers are shown and the title is restyled on each tick.
        if (ZenbeVik.IsSeeSawDuel == true)
        {
            if (ZenbeVik.IsTimeOver == true)
            {
                if (localHPBar.fillAmount > 0.5f)
                {
                    NetworkSender.SendPlayerWin();
                }
                else if (localHPBar.fillAmount == 0.5f && _localChar.charId < _oppChar.charId)
                {
                    NetworkSender.SendPlayerWin();
                }
                else
                {
                    NetworkSender.SendPlayerWinAI();
                }
            }
            else if (ZenbeVik.IsDuelOverTime == true)
            {
                goOverTimeIcon.SetActive(true);
                goLocalOverTime.SetActive(true);
                goOppOverTime.SetActive(true);
                minimapTitle.fontSize = 48;
                minimapTitle.alignment = TextAlignmentOptions.Bottom;
            }
        }
    }

    public void UpdateMinimap(bool bOpen)
    {
        IsMinimapOpen = bOpen;
    }

    /// <summary>
    /// Only in seesaw play. It swaps the local bar sprite between the poisoned and normal backing,
    /// loading a SpriteRenderer prefab from Resources and taking its sprite.
    /// </summary>
    public void UpdateLocalBar(bool bPoisoned)
    {
        if (ZenbeVik.IsSeeSawPlay == false)
            return;

        if (bPoisoned)
        {
            localHPBar.sprite = Resources.Load<SpriteRenderer>("Prefabs/Sprites/UI/backing_poisoned_player").sprite;
        }
        else
        {
            localHPBar.sprite = Resources.Load<SpriteRenderer>("Prefabs/Sprites/UI/backing_bar_player").sprite;
        }
    }

    public void UpdateOppBar(bool bPoisoned)
    {
        if (ZenbeVik.IsSeeSawPlay == false)
            return;

        if (bPoisoned)
        {
            oppHPBar.sprite = Resources.Load<SpriteRenderer>("Prefabs/Sprites/UI/backing_poisoned_opponent").sprite;
        }
        else
        {
            oppHPBar.sprite = Resources.Load<SpriteRenderer>("Prefabs/Sprites/UI/backing_bar_opponent").sprite;
        }
    }

    /// <summary>
    /// Damage over time moves HP from the local character to the opponent, then the bars and cursor
    /// tween for 0.1 s to the new share. With totals of 1000 each and the local side at 1000, 100
    /// damage gives 900 / 2000 = 0.45.
    /// </summary>
    public void AddDotDamage(int damage)
    {
        _localChar.AddDamage(damage);
        _oppChar.AddHp(damage);
        
        float ratio = Mathf.Min(1f, (1f * _localChar.CurrentTotalHp) / (_localChar.TotalHp + _oppChar.TotalHp));
        float duration = 0.1f;

        localHPBar.DOFillAmount(ratio, duration);
        expectedHPBar.DOFillAmount(ratio, duration);

        localHPCursor.DOAnchorPosX(rectCursorBase.sizeDelta.x * ratio, duration);
    }

    /// <summary>
    /// Mirror of AddDotDamage: the opponent loses the damage and the local character gains it.
    /// </summary>
    public void AddOppDotDamage(int damage)
    {
        _oppChar.AddDamage(damage);
        _localChar.AddHp(damage);

        float ratio = Mathf.Min(1f, (1f * _localChar.CurrentTotalHp) / (_localChar.TotalHp + _oppChar.TotalHp));
        float duration = 0.1f;

        localHPBar.DOFillAmount(ratio, duration);
        expectedHPBar.DOFillAmount(ratio, duration);
        localHPCursor.DOAnchorPosX(rectCursorBase.sizeDelta.x * ratio, duration);
    }

    /// <summary>
    /// Shows the local side's pending damage. The first call after the text was hidden resets the
    /// total and re-centers the text. The combo label shows comboCount − 1, so a count of 3 reads
    /// "Combo x2". Non-final hits add raw damage to the total and display it multiplied by 1 +
    /// (comboCount − 1) × comboBunus.
    /// </summary>
    public int AddDamage(int damage, int comboCount, Vector3 pos, bool isFinal, bool showItemDamage = true)
    {
        if (localDamageText.enabled == false)
        {
            localDamageText.enabled = true;
            localDamageText.transform.localPosition = Vector3.zero;
            _accumDamage = 0;
        }

        if (comboCount > 1)
        {
            localComboText.gameObject.SetActive(true);
            localComboText.text = string.Format("Combo x{0}", comboCount - 1);
        }
        else
        {
            localComboText.gameObject.SetActive(false);
        }

        if (isFinal == false)
        {
            _accumDamage = _accumDamage + damage;

            if (ZenbeVik.IsSeeSawPlay)
            {
                localDamageText.text = string.Format("{0}", (int)(_accumDamage * (1f + ((comboCount - 1) * Configure.Instance.comboBunus))));
                localDamageText.transform.DOScale(Vector3.one * 1.3f, 0.2f);
                localDamageText.color = Color.white;
            }
            else
            {
                // Outside seesaw play the running number is blanked, so only the final total is
                // shown.
                localDamageText.text = string.Empty;
            }
        }
        else
        {
            // The final hit replaces the total with its own damage times the combo multiplier and
            // stores the scaled value: with a bonus of 0.1 and a count of 3, 500 becomes 600. The
            // return value is therefore raw for non-final calls and scaled for the final one.
            _accumDamage = damage;
            _accumDamage = (int)(_accumDamage * (1f + ((comboCount - 1) * Configure.Instance.comboBunus)));
            localDamageText.text = string.Format("{0}", _accumDamage);
            localDamageText.transform.DOScale(Vector3.one * 1.5f, 0.2f);
            localDamageText.color = Color.yellow;
        }

        // Returns the text to normal scale after the grow, with a 0.4 s delay.
        localDamageText.transform.DOScale(Vector3.one * 1f, 0.1f).SetDelay(0.4f);

        if (showItemDamage)
        {
            // Takes the first free pooled label, places it at the world position pos with this
            // single hit's damage, floats it up 30 units over 1 s and bounces it in. It shrinks
            // away after 0.8 s and is disabled, which frees it. When every label is busy, no
            // floating number appears.
            for (int i = 0; i < cachedDamages.Length; i++)
            {
                TextMeshProUGUI txtDamge = cachedDamages[i];
                if (txtDamge.enabled == false)
                {
                    txtDamge.enabled = true;
                    txtDamge.transform.position = pos;
                    txtDamge.text = damage.ToString();
                    txtDamge.transform.DOLocalMoveY(txtDamge.transform.localPosition.y + 30f, 1f);
                    txtDamge.transform.DOScale(1.2f, 0.2f).SetEase(Ease.OutBounce);
                    txtDamge.transform.DOScale(0f, 0.2f).SetEase(Ease.InExpo).SetDelay(0.8f).OnComplete(() => {
                        txtDamge.enabled = false;
                    });
                    break;
                }
            }
        }

        UpdateExpectedBar();
        return _accumDamage;
    }

    /// <summary>
    /// Counterpart of AddDamage for the opponent, with the same accumulation and final scaling. It
    /// has no combo label or floating labels, and it settles after 0.2 s instead of 0.4 s.
    /// </summary>
    public int AddOppDamage(int damage, int comboCount, bool isFinal = false)
    {
        if (oppDamageText.enabled == false)
        {
            oppDamageText.enabled = true;
            oppDamageText.transform.localPosition = Vector3.zero;
            _accumOppDamage = 0;
        }
                
        if (isFinal == false)
        {
            _accumOppDamage = _accumOppDamage + damage;

            oppDamageText.text = string.Format("{0}", (int)(_accumOppDamage * (1f + ((comboCount - 1) * Configure.Instance.comboBunus))));
            oppDamageText.transform.DOScale(Vector3.one * 1.3f, 0.2f);
            oppDamageText.color = Color.white;
        }
        else
        {
            _accumOppDamage = damage;
            _accumOppDamage = (int)(_accumOppDamage * (1f + ((comboCount - 1) * Configure.Instance.comboBunus)));
            oppDamageText.text = string.Format("{0}", _accumOppDamage);
            oppDamageText.transform.DOScale(Vector3.one * 1.5f, 0.2f);
            oppDamageText.color = Color.yellow;
        }

        oppDamageText.transform.DOScale(Vector3.one * 1f, 0.1f).SetDelay(0.2f);

        UpdateExpectedBar();
        return _accumOppDamage;
    }

    /// <summary>
    /// Previews the net pending damage; a positive delta means the local side will gain. With
    /// combined totals of 2000, the local side at 1000 and a delta of +200, localHPBar holds 0.5
    /// and expectedHPBar grows to 0.6 to show the gain ahead. At −200 the roles swap: localHPBar
    /// drops to 0.4 and expectedHPBar holds 0.5 to expose the loss.
    /// </summary>
    void UpdateExpectedBar()
    {
        int delta = _accumDamage - _accumOppDamage;
        float localHPRate = Mathf.Min(1f, (1f * _localChar.CurrentTotalHp) / (_localChar.TotalHp + _oppChar.TotalHp));
        float expectedHPRate = Mathf.Min(1f, (1f * (_localChar.CurrentTotalHp + delta)) / (_localChar.TotalHp + _oppChar.TotalHp));
        if (delta > 0)
        {
            expectedHPBar.DOFillAmount(expectedHPRate, 0.2f);
            localHPBar.DOFillAmount(localHPRate, 0.2f);
        }
        else
        {
            localHPBar.DOFillAmount(expectedHPRate, 0.2f);
            expectedHPBar.DOFillAmount(localHPRate, 0.2f);
        }
    }

    /// <summary>
    /// Clears pending local damage even when no text is showing. When the text is shown, the damage
    /// effect plays and the text flies to the HP cursor's X, starting the blast effect on arrival.
    /// It shrinks to zero over 0.5 s and is then disabled with the combo label, and AddDamage
    /// treats that disabled text as a fresh start.
    /// </summary>
    public void RunLocalDamage()
    {
        _accumDamage = 0;

        if (localDamageText.enabled == false)
            return;

        fxDamage.SetActive(true);
        localDamageText.transform.DOMoveX(localHPCursor.transform.position.x, 0.5f).OnComplete(() => {
            fxDamageBlast.SetActive(true);
        });
        localDamageText.transform.DOScale(0f, 0.5f).SetEase(Ease.InBack).OnComplete(() => {
            localDamageText.enabled = false;
            localComboText.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Counterpart of RunLocalDamage for the opponent's pending damage; its text flies to the same
    /// HP cursor.
    /// </summary>
    public void RunOppDamage()
    {
        _accumOppDamage = 0;
        if (oppDamageText.enabled == false)
            return;

        fxDamage_opp.SetActive(true);
        oppDamageText.transform.DOMoveX(localHPCursor.transform.position.x, 0.5f).OnComplete(() => {
            fxDamageBlast_opp.SetActive(true);
        });
        oppDamageText.transform.DOScale(0f, 0.5f).SetEase(Ease.InBack).OnComplete(() => {
            oppDamageText.enabled = false;
        });
    }

    /// <summary>
    /// Only positive damage is applied. The opponent's pending text flies off, then after 0.3 s the
    /// bars and cursor tween to the new local share. The cursor pulses to 1.3 for 0.2 s and back
    /// over 0.1 s, two thirds and one third of 0.3. A zero share with no local barrier shows a red
    /// final blow.
    /// </summary>
    public void UpdateLocalHP(int nDamage)
    {
        if (nDamage > 0)
        {
            RunOppDamage();

            float ratio = Mathf.Min(1f, (1f * _localChar.CurrentTotalHp) / (_localChar.TotalHp + _oppChar.TotalHp));
            float duration = 0.3f;
            if (ratio == 0.0f && _localChar.BarrierHp == 0)
            {
                finalBlowText.color = Color.red;
                finalBlowText.gameObject.SetActive(true);
            }

            localHPBar.DOFillAmount(ratio, duration).SetDelay(0.3f);
            expectedHPBar.DOFillAmount(ratio, duration).SetDelay(0.3f);

            localHPCursor.transform.DOScale(1.3f, duration * (2f / 3f)).SetDelay(0.3f).OnComplete(() => {
                localHPCursor.transform.DOScale(1f, duration * (1f / 3f));
            });

            localHPCursor.DOAnchorPosX(rectCursorBase.sizeDelta.x * ratio, duration).SetDelay(0.3f);

            UpdateLocalBarrier();
        }
    }

    public void UpdateOpponentHP()
    {
        // Completing the running bar tweens with DOKill(true) leaves fillAmount at the settled old
        // share, which the objective damage below measures from.
        RunLocalDamage();
        localHPBar.DOKill(true);
        expectedHPBar.DOKill(true);
        float ratio = Mathf.Min(1f, (1f * _localChar.CurrentTotalHp) / (_localChar.TotalHp + _oppChar.TotalHp));
        float duration = 0.3f;

        // In single seesaw play the share gained counts toward the first objective while it is
        // incomplete.
        if (ZenbeVik.IsSeeSawSingle)
        {
            UICollection collection = Instance.GetObjectiveDamage();
            if ( collection != null)
            {
                // Objective damage is the change in the bar scaled by the bar's own total, both
                // sides' maximum HP. For example, (1000 + 1000) × (0.6 − 0.5) = 200.
                int cDamage = (int)((_localChar.TotalHp + _oppChar.TotalHp) * (ratio - localHPBar.fillAmount));
                collection.updateObjectiveDamage(cDamage);
            }
        }

        // A blue final blow shows when the local side holds the whole bar and the opponent has no
        // barrier.
        if ( ZenbeVik.IsSeeSawPlay && ratio == 1.0f && _oppChar.BarrierHp == 0 )
        {
            finalBlowText.color = Color.blue;
            finalBlowText.gameObject.SetActive(true);
        }

        localHPBar.DOFillAmount(ratio, duration).SetDelay(0.3f);
        expectedHPBar.DOFillAmount(ratio, duration).SetDelay(0.3f);

        localHPCursor.transform.DOScale(1.3f, duration * (2f / 3f)).SetDelay(0.3f).OnComplete(() => {
            localHPCursor.transform.DOScale(1f, duration * (1f / 3f));
        });

        localHPCursor.DOAnchorPosX(rectCursorBase.sizeDelta.x * ratio, duration).SetDelay(0.3f);

        UpdateOppBarrier();
    }

    /// <summary>
    /// Flies off the opponent's pending damage. If the local barrier HP is zero while its icon
    /// still shows, the icon shakes and grows for 0.5 s and is swapped for the inactive one; the
    /// activeInHierarchy check keeps the break from replaying after the swap.
    /// </summary>
    public void UpdateLocalBarrier()
    {
        RunOppDamage();
        if (_localChar.BarrierHp == 0 && goLocalBarrier.activeInHierarchy == true)
        {
            goLocalBarrier.transform.DOShakeRotation(0.5f, 40f, 10, 90f);
            goLocalBarrier.transform.DOScale(1.5f, 0.5f).OnComplete(() => {
                goLocalBarrier.SetActive(false);
                goLocalBarrierInactive.SetActive(true);
            });
        }
    }

    /// <summary>
    /// Counterpart of UpdateLocalBarrier for the opponent, with a stronger shake (90 instead of
    /// 40).
    /// </summary>
    public void UpdateOppBarrier()
    {
        RunLocalDamage();
        if (_oppChar.BarrierHp == 0 && goOppBarrier.activeInHierarchy == true)
        {
            goOppBarrier.transform.DOShakeRotation(0.5f, 90f, 10, 90f);
            goOppBarrier.transform.DOScale(1.5f, 0.5f).OnComplete(() => {
                goOppBarrier.SetActive(false);
                goOppBarrierInactive.SetActive(true);
            });
        }
    }

    /// <summary>
    /// Shrinks the bar, the local bar and the cursor base to 60% of their current widths over
    /// playtime. The cursor target uses the pre-shrink width times 0.6 because the width tween has
    /// only just started: a base of 1000 with half the HP puts the cursor at 300. Each call shrinks
    /// them by another 40%.
    /// </summary>
    public void RunOverTime(float playtime = 0.5f)
    {
        rectHPBar.DOSizeDelta(new Vector2(rectHPBar.sizeDelta.x * 0.6f, rectHPBar.sizeDelta.y), playtime);
        rectLocalHPBar.DOSizeDelta(new Vector2(rectLocalHPBar.sizeDelta.x * 0.6f, rectLocalHPBar.sizeDelta.y), playtime);
        rectCursorBase.DOSizeDelta(new Vector2(rectCursorBase.sizeDelta.x * 0.6f, rectCursorBase.sizeDelta.y), playtime);
        float localHPRate = Mathf.Min(1f, (1f * _localChar.CurrentTotalHp) / (_localChar.TotalHp + _oppChar.TotalHp));
        localHPCursor.DOAnchorPosX(rectCursorBase.sizeDelta.x * 0.6f * localHPRate, playtime);
    }

    /// <summary>
    /// Marks play as started and refreshes the count; below 5 moves it starts the red blink once.
    /// </summary>
    public void UpdateMoves()
    {
        _pveStarted = true;

        movesText.text = string.Format("{0}", ZenbeVik.MovesLeft);
        if (_movesWarning == false && ZenbeVik.MovesLeft < 5)
        {
            movesText.DOColor(new Color(1f, 0f, 0f), 0.5f).SetLoops(-1, LoopType.Yoyo);
            _movesWarning = true;
        }
    }

    public void OnNameDisplayed(GameObject objText)
    {
        objText.transform.SetParent(goTextDock.transform);
    }

    /// <summary>
    /// PvE levels ignore the minimap button; otherwise it toggles the opponent camera.
    /// </summary>
    public void OnMinimapPressed()
    {
        if (ZenbeVik.IsPvE == true)
        {
            return;
        }

        OpponentStage.Instance.ToggleCamera();
    }

    public void OnChatPressed()
    {
        ChatPopup.Open();
    }

    public void OnPausePressed()
    {
        PausePopup.Open(_pveStarted);
    }

    /// <summary>
    /// Disconnects only when connected, then returns to the lobby in either case.
    /// </summary>
    public void OnExitPressed()
    {
        if (NetworkManager.IsConnected == true)
        {
            NetworkManager.Instance.OnLocalDisconnected();
        }
        SceneLoading.MoveLobby();
    }

    /// <summary>
    /// The first test button runs the overtime shrink over 0.5 s; the second asks the play stage
    /// for GenerateRainbow(0, 1).
    /// </summary>
    public void OnTestAttackPressed()
    {
        RunOverTime(0.5f);
    }

    public void OnTestAttack2Pressed()
    {
        PlayStage.Instance.GenerateRainbow(0, 1);
    }
}
