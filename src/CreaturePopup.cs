/*
 * Shows one owned creature's level, stats and power-ups, previews what the next level would
 * change, and sends the upgrade request. Open opens the popup and then loads the creature by name.
 * ReloadInfo fills every widget, and along the way it sets the _CanUpgrade, _enoughCreature and
 * _enoughGold flags and appends stat gains to _upgradeChanges. OnUpgradePressed reads those flags
 * and then either upgrades directly, offers to buy the missing gold, or pulses whichever counter
 * is short. After a successful upgrade, the close callback of UpgradePopup reloads this popup and
 * the other lobby views.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class CreaturePopup : BasePopup<CreaturePopup>
{
    [Header("[ Creature Info ]")]
    public Image gemIcon;
    public TextMeshProUGUI levelText;
    public TextMeshProUGUI creatureName;
    public TextMeshProUGUI arcType;

    public Image iconObstacle;
    public GameObject iconObstacleLock;
    public TextMeshProUGUI obstacleCount;
    public GameObject lvlUpObstacle;
    public Animator lvlUpObsAnimator;
    public UIPowerupIcon obsToolTip;

    public Image avatarCreature;

    public UIPowerupDesc activePowerup;
    public UIPowerupDesc passivePowerup;

    public TextMeshProUGUI atKCount;
    public GameObject lvlUpAtk;
    public Animator lvlUpAtkAnimator;
    public TextMeshProUGUI defCount;
    public GameObject lvlUpDef;
    public Animator lvlUpDefAnimator;
    public TextMeshProUGUI tileCount;
    public GameObject lvlUpTile;
    public Animator lvlUpTileAnimator;

    public GameObject goGoldCount;
    public TextMeshProUGUI goldCount;

    public GameObject goUpgradeButton;

    [Header("[ Qty & Lv]")]
    public GameObject goProgressBase;
    public Image activeProgress;
    public TextMeshProUGUI count;

    public Image creatureCoin;

    private int _costCard;
    private int _costGold;
    /// <summary>
    /// These three flags are set by ReloadInfo. _CanUpgrade needs enough cards and enough gold,
    /// below the level cap. The other two record which requirement is short and choose the feedback
    /// a press gives.
    /// </summary>
    private bool _CanUpgrade = true;
    private bool _enoughCreature = true;
    private bool _enoughGold = true;
    private UserCreature _userCreature;

    /// <summary>
    /// Holds the stat gains for the next level. The list is shared with both power-up panels and
    /// handed to UpgradePopup after a successful upgrade.
    /// </summary>
    private List<ChangeItem> _upgradeChanges = new List<ChangeItem>();

    public static void Open(string cName, OnPopupClose cb = null)
    {
        if (_popup != null)
        {
            _popup.OpenPopup(cb);
            _popup.ReloadInfo(cName);
        }
    }

    public static void OnFTUEUpgrade()
    {
        if (_popup != null)
        {
            _popup.OnUpgradePressed();
        }
    }

    public static Vector3 GetUpgradeButtonPos()
    {
        if (_popup != null)
        {
            return _popup.goUpgradeButton.transform.position;
        }
        return Vector3.zero;
    }

    private void ReloadInfo(string cName)
    {
        // Emptied before the creature is loaded, so the preview lists only this creature's gains.
        _upgradeChanges.Clear();

        _userCreature = AccountManager.CurrentUser.GetCreature(cName);

        ReloadInfo(_userCreature);
    }

    public void SetUpgradable(bool isUpgradable, bool upgradeNow = false)
    {
        // The bar sprite depends only on isUpgradable. Both upgradable cases load
        // bar_upgrade_active; otherwise bar_upgrade_base is loaded.
        if (isUpgradable == true && upgradeNow == true)
        {
            activeProgress.overrideSprite = Resources.Load<Image>("Prefabs/Sprites/UI/bar_upgrade_active").sprite;
        }
        else if (isUpgradable == true)
        {
            activeProgress.overrideSprite = Resources.Load<Image>("Prefabs/Sprites/UI/bar_upgrade_active").sprite;
        }
        else
        {
            activeProgress.overrideSprite = Resources.Load<Image>("Prefabs/Sprites/UI/bar_upgrade_base").sprite;
        }
    }

    private void ReloadInfo(UserCreature uCreature)
    {
        if (uCreature != null)
        {
            // Viewing the creature clears its new mark, and the creature list is refreshed to
            // match.
            uCreature.SetNew(false);
            UICreatures.Instance.ReloadInfo(false);

            // This is the data for level + 1. It is null at the top level, which leaves nextHpData
            // null and makes every stat preview fall back to the current value.
            var nextCData = CreatureData.Get(uCreature.name, uCreature.level + 1);
            HPData nextHpData = null;
            if (nextCData != null)
            {
                nextHpData = HPData.Get(nextCData.attack_layout);
            }

            var asset = Configure.DataToSprite(uCreature.cData.type);
            if (asset != null)
            {
                gemIcon.sprite = asset;
            }

            levelText.text = uCreature.level.ToString();
            creatureName.text = uCreature.cData.Title;

            arcType.text = string.Format("Type: {0}", uCreature.cData.archetype);

            var model2D = Resources.Load<GameObject>(uCreature.cData.model2d);
            avatarCreature.overrideSprite = model2D.GetComponent<Image>().sprite;

            var avatarItem = Resources.Load<SpriteRenderer>(uCreature.cData.icon);
            creatureCoin.sprite = avatarItem.sprite;

            {
                // The flags start true on each reload and are only cleared below, so values from
                // the previously shown creature do not carry over.
                _costCard = UpgradeData.GetNextCostCard(uCreature.level);
                _costGold = UpgradeData.GetNextCostGold(uCreature.level);
                _CanUpgrade = true;
                _enoughCreature = true;
                _enoughGold = true;
                var gold = AccountManager.CurrentUser.CurrentGold;

                // Below level 13 the bar shows cards held over cards needed. For example, 6 of 10
                // reads 6/10 with a fill of 0.6, while 14 of 10 reads 14/10 and the fill is
                // clamped to full.
                if (uCreature.level < 13)
				{
                    count.text = string.Format("{0}/{1}", uCreature.count, _costCard);
                    activeProgress.fillAmount = (float)uCreature.count / (float)_costCard;
                    count.gameObject.SetActive(true);

                    if (uCreature.count >= _costCard)
                    {
                        activePowerup._enoughCreature = true;
                        passivePowerup._enoughCreature = true;
                        // Like _enoughGold below, gold equal to the cost is enough.
                        if (AccountManager.CurrentUser.CurrentGold >= _costGold)
                        {
                            SetUpgradable(true, true);
                        }
                        else
                        {
                            SetUpgradable(true, false);
                        }
                    }
                    else
                    {
                        // When cards are short the upgrade is blocked, both power-up panels are
                        // told, and the bar uses the base sprite.
                        _enoughCreature = false;
                        _CanUpgrade = false;
                        activePowerup._enoughCreature = false;
                        passivePowerup._enoughCreature = false;
                        SetUpgradable(false, false);
                    }

                    goldCount.gameObject.SetActive(true);
                    // The gold cost colour is pale yellow when affordable, red when only the gold
                    // is short, and gray when cards are short as well.
                    if (gold >= _costGold)
                    {
                        goldCount.text = string.Format("<color=#FFFFC6FF>{0:#,0}</color><sprite name=\"gold\">", _costGold);
                        _enoughGold = true;
                    }
                    else
                    {
						if (_enoughCreature)
						{
							goldCount.text = string.Format("<color=#ff0000ff>{0:#,0}</color><sprite name=\"gold\">", _costGold);
						}
						else
						{
							goldCount.text = string.Format("<color=#B0B0B0FF>{0:#,0}</color><sprite name=\"gold\">", _costGold);
						}

                        _enoughGold = false;
                        _CanUpgrade = false;
                    }
                }
                else
                {
                    // At the cap the upgrade is disabled, but _enoughCreature and _enoughGold stay
                    // true, so a press triggers none of the shortfall effects.
                    count.text = string.Format("<color=#29F6FFFF>MAX</color>");
                    goldCount.text = string.Format("<color=#29F6FFFF>MAX</color>");
                    goUpgradeButton.GetComponent<Image>().overrideSprite = Resources.Load<Image>("Prefabs/Sprites/UI/bar_upgrade_base").sprite;
                    activeProgress.fillAmount = 1;
                    _CanUpgrade = false;
                }
            }

            { // Attack
                var prevValue = uCreature.cData.attack;
                var value = nextCData != null ? nextCData.attack : prevValue;
                // A gain is highlighted, animated and recorded only when the next level raises the
                // value and enough cards are held. Otherwise the current value is shown plain.
                if (value > prevValue && _enoughCreature == true)
                {
                    lvlUpAtk.SetActive(true);
                    atKCount.text = string.Format("<color=yellow>x{0}</color>", value);
                    _upgradeChanges.Add(new ChangeItem 
                    { 
                        iconName = "Prefabs/Sprites/UI/icon_sword", 
                        iconBg = null, 
                        gemType = null,
                        prevValue=string.Format("{0}", prevValue),
                        newValue=string.Format("<color=yellow>{0}</color>", value)
                    });
                    lvlUpAtkAnimator.Play("Jump");
                }
                else
                {
                    lvlUpAtk.SetActive(false);
                    atKCount.text = string.Format("x{0}", prevValue.ToString());
                }
            }

            { // Defense
                var prevValue = uCreature.cData.defense;
                var value = nextCData != null ? nextCData.defense : prevValue;
                if (value > prevValue && _enoughCreature == true)
                {
                    lvlUpDef.SetActive(true);
                    defCount.text = string.Format("<color=yellow>x{0}</color>", value);
                    _upgradeChanges.Add(new ChangeItem
                    {
                        iconName = "Prefabs/Sprites/UI/icon_shield",
                        iconBg = null,
                        gemType = null,
                        prevValue = string.Format("{0}", prevValue),
                        newValue = string.Format("<color=yellow>{0}</color>", value)
                    });
                    lvlUpDefAnimator.Play("Jump");
                }
                else
                {
                    lvlUpDef.SetActive(false);
                    defCount.text = string.Format("x{0}", prevValue.ToString());
                }
            }

            { // TileCount
                // The tile count compares the totals of the two attack layouts. Unlike attack and
                // defense, it adds nothing to _upgradeChanges. Without layout data the label keeps
                // its earlier text.
                var hpData = HPData.Get(uCreature.cData.attack_layout);
                int prevTotal = 0;
                int total = 0;
                if (hpData != null)
                {
                    prevTotal = hpData.total;
                    if (nextHpData != null)
                    {
                        total = nextHpData.total;
                    }
                    else
                    {
                        total = prevTotal;
                    }

                    if (total > prevTotal && _enoughCreature == true)
                    {
                        lvlUpTile.SetActive(true);
                        tileCount.text = string.Format("<color=yellow>x{0}</color>", total);
                        lvlUpTileAnimator.Play("Jump");
                    }
                    else
                    {
                        lvlUpTile.SetActive(false);
                        tileCount.text = string.Format("x{0}", prevTotal.ToString());
                    }
                }
            }

            activePowerup.powerupName = uCreature.cData.active;
            // At the top level there is no next power-up, not the last viewed creature's.
            activePowerup.powerupNext = nextCData != null ? nextCData.active : null;
            activePowerup.creatureLv = uCreature.level;
            // Both panels receive the same _upgradeChanges list, after the attack and defense
            // blocks have added to it.
            activePowerup.Reload(_upgradeChanges);

            passivePowerup.powerupName = uCreature.cData.passive;
            passivePowerup.powerupNext = nextCData != null ? nextCData.passive : null;
            passivePowerup.creatureLv = uCreature.level;
            passivePowerup.Reload(_upgradeChanges);

            // The button looks active whenever enough cards are held and a next level exists, even
            // if gold is short, because a press then offers to buy gold.
            if (_enoughCreature == true && nextHpData != null)
            {
                goUpgradeButton.GetComponent<Image>().overrideSprite = Resources.Load<Image>("Prefabs/Sprites/UI/button_upgrade_active").sprite;
                goUpgradeButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            }
            else
            {
                goUpgradeButton.GetComponent<Image>().overrideSprite = Resources.Load<Image>("Prefabs/Sprites/UI/button_upgrade_base").sprite;
                goUpgradeButton.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
            }
        }
    }

    protected override void OnClose()
    {
        LobbyStage.Instance.EndRunExp();
    }

    public void OnUpgradePressed()
    {
        if (UIGettingExpStars.Instance.bStarActive == true)
            return;
        if (_CanUpgrade == true)
        {
            // Cleared before the request so that repeated taps cannot send a second upgrade. It is
            // set again by the later ReloadInfo, or when the request fails so the press can be
            // retried.
            _CanUpgrade = false;
            // Copied before the request so that UpgradePopup receives the pre-upgrade state to
            // compare against.
            var srcCreature = _userCreature.Copy();
            ApiSender.Instance.P_USER_UPGRADE_CREATURE(_userCreature.cData.id, (recv) =>
            {
                if ((int)recv["errno"].n == ReturnCode.OK)
                {
                    LobbyStage.Instance.EndRunExp();
                    UpgradePopup.Open(srcCreature, _upgradeChanges, () =>
                    {
                        // Runs when UpgradePopup closes. It refreshes this popup from
                        // _userCreature and refreshes the team, creature list and currency views,
                        // then calls GetStar.
                        ReloadInfo(_userCreature);
                        UIMyTeam.Instance.Reload();
                        UICreatures.Instance.Reload();
                        UITopCurrency.Reload();
                        UIGettingExpStars.Instance.GetStar();
                    });
                }
                else if ((int)recv["errno"].n == ReturnCode.ERR_NETWORK)
                {
                    _CanUpgrade = true;
                    WarningPopup.Open("ERROR_TITLE_CONNECTION", "ERROR_CONNECTION_UPGRADE");
                }
                else
                {
                    _CanUpgrade = true;
                    WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_UNKOWN");
                }
            });
        }
        else
        {
			// When cards are short, the progress bar grows to 1.2 times its size over 0.2 seconds
			// and then shrinks back.
			if (_enoughCreature == false)
			{
				LeanTween.scale(goProgressBase, Vector3.one * 1.2f, 0.2f).setEaseOutQuad().setOnComplete(() =>
				{
					LeanTween.scale(goProgressBase, Vector3.one, 0.2f).setEaseOutQuad();
				});
			}

			if (_enoughGold == false && _enoughCreature == true)
            {
                // When cards suffice but gold is short, the buy-gold prompt is given the upgrade
                // cost, and only a confirmed purchase sends the upgrade request.
                CurrencyPopup.OpenBuyGold(_costGold, (confirm) =>
                {
                    if (confirm == true)
                    {
						var srcCreature = _userCreature.Copy();
						ApiSender.Instance.P_USER_UPGRADE_CREATURE(_userCreature.cData.id, (recv) =>
						{
							if ((int)recv["errno"].n == ReturnCode.OK)
							{
								UpgradePopup.Open(srcCreature, _upgradeChanges, () =>
								{
									ReloadInfo(_userCreature);
									UIMyTeam.Instance.Reload();
									UICreatures.Instance.Reload();
									UITopCurrency.Reload();
									UIGettingExpStars.Instance.GetStar();
								});
							}
							else if ((int)recv["errno"].n == ReturnCode.ERR_NETWORK)
							{
								WarningPopup.Open("ERROR_TITLE_CONNECTION", "ERROR_CONNECTION_UPGRADE");
							}
							else
							{
								WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_UNKOWN");
							}
						});
					}
                    else
                    {
                        Debug.Log(confirm);
                    }
                });
            }
            else if (_enoughGold == false && _enoughCreature == false)
            {
                // When both are short, the gold counter also pulses, alongside the progress bar
                // pulse above.
                LeanTween.scale(goGoldCount, Vector3.one * 1.2f, 0.2f).setEaseOutQuad().setOnComplete(()=> {
                    LeanTween.scale(goGoldCount, Vector3.one, 0.2f).setEaseOutQuad();
                });
            }
        }
    }
    public void OnShow3DCreature()
    {
        if (UIGettingExpStars.Instance.bStarActive == true)
            return;
        // Opens the upgrade viewer for the current creature with an empty change list and no close
        // callback.
        UpgradePopup.Open(_userCreature, new List<ChangeItem>());
    }

    public void OnPickAnotherPressed()
    {
        ClosePopup();
    }

    public void OnSelectPressed()
    {
        // Confirms through _confirmCallback, when one is set, before closing. OnPickAnotherPressed
        // closes without confirming.
        if (_confirmCallback != null)
        {
            _confirmCallback(true);
        }

        ClosePopup();
    }
}
