/*
 * Fills a powerup's detail panel from PowerUpData for the current level and the next one. A stat
 * that differs between them gets yellow text, a "Jump" animation and the ready colour, and in the
 * active layout it also adds a ChangeItem to the caller's list. _isActive picks the layout: active
 * shows gem cost, or variable and charge; inactive shows the description, or the variable alone.
 * _enoughCreature gates every upgrade highlight. When powerupName has no data, nothing is changed.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPowerupDesc : MonoBehaviour
{
    [Header("[ Ability Info ]")]
    public string powerupName;
    public string powerupNext;

    public int creatureLv;

    public Image iconBg;
    public Image icon;
    public TextMeshProUGUI title;

    [Header("[ Stats ]")]
    public GameObject goVariable;
    public TextMeshProUGUI variableCurrent;
    public TextMeshProUGUI variableDesc;
    public GameObject lvlUpVariable;
    public Animator lvlUpVarAnimator;

    public GameObject goCharge;
    public TextMeshProUGUI chargeCurrent;
    public GameObject lvlUpCharge;
    public Animator lvlUpChargeAnimator;

    [Header("[ Locked ]")]
    public GameObject goLocked;
    public GameObject goLockedText;
    public TextMeshProUGUI locked;

    /// <summary>
    /// Background colours for a stat that changes on upgrade and for one that does not.
    /// </summary>
    public Color colorUpgradeReady;
    public Color colorNoUpgrade;

    public Image variableBg;
    public Image chargeBg;

    /// <summary>
    /// Chooses the layout in Reload: the gem-cost or variable-and-charge panels when true, the
    /// description or variable alone when false.
    /// </summary>
    public bool _isActive = false;

    [Header("[ Tooltips ]")]
    public GameObject goStats;
    public GameObject goDescription;
    public TextMeshProUGUI descText;

    private bool _infoDisplayed = false;

    public Image abilityBG;
    public Color statColor;
    public Color descColor;

    public GameObject infoIcon;

    /// <summary>
    /// Current and next level data, read again on every Reload.
    /// </summary>
    private PowerUpData pData, pNextData;

    /// <summary>
    /// Upgrade highlights and change items appear only while this is true.
    /// </summary>
    public bool _enoughCreature = true;

    /// <summary>
    /// Appends to the caller's upgradeChanges and never clears it, so the caller must reset the
    /// list between uses.
    /// </summary>
    public void Reload(List<ChangeItem> upgradeChanges)
    {
        pData = PowerUpData.Get(powerupName);
        pNextData = PowerUpData.Get(powerupNext);
        if (pData != null)
        {
            // Stats and description start shown; the inactive layout hides one of them below.
            goStats.SetActive(true);

            descText.text = pData.Desc;
            goDescription.SetActive(true);

            abilityBG.color = descColor;

            // Icons are prefabs under Resources; their Image sprite becomes the override.
            Image newICon = Resources.Load<Image>(pData.iconBg);
            iconBg.overrideSprite = newICon.sprite;

            Image newSymbol = Resources.Load<Image>(pData.iconSymbol);
            icon.overrideSprite = newSymbol.sprite;

            title.text = pData.Title;

            // The variable picks the layout, from the current level when there is no next one. A
            // variable of 0 marks an obstacle, which has only a gem cost to show.
            if (_isActive)
            {
                switch ((pNextData ?? pData).variable)
                {
                    // obstacle upgrade condition
                    case 0:
                        {
                            goCharge.SetActive(false);
                            goVariable.SetActive(true);

                            variableDesc.text = "Gems needed";

                            // show value changes
                            if (pNextData != null && pNextData.charge != pData.charge && _enoughCreature)
                            {
                                lvlUpVariable.SetActive(true);
                                lvlUpVarAnimator.Play("Jump");

                                variableCurrent.text = string.Format("<color=yellow>{0}</color>", pData.charge);
                                variableBg.color = colorUpgradeReady;

                                // add upgrade changes
                                ChangeItem cItem = new ChangeItem();
                                cItem.iconName = pData.iconSymbol;
                                cItem.iconBg = null;
                                cItem.gemType = pData.icon;
                                cItem.prevValue = string.Format("{0}", pData.charge);
                                cItem.newValue = string.Format("<color=yellow>{0}</color>", pNextData.charge);
                                upgradeChanges.Add(cItem);
                            }
                            else
                            {
                                lvlUpVariable.SetActive(false);

                                variableCurrent.text = string.Format("<color=white>{0}</color>", pData.charge);
                                variableBg.color = colorNoUpgrade;
                            }
                            break;
                        }

                    // powerup upgrade condition
                    default:
                        {
                            // Both panels show here. Variable and charge are compared separately,
                            // so one upgrade adds zero, one or two change items.
                            goVariable.SetActive(true);
                            goCharge.SetActive(true);

                            if (_enoughCreature && pNextData != null)
                            {
                                if (pNextData.variable != pData.variable)
                                {
                                    lvlUpVariable.SetActive(true);
                                    lvlUpVarAnimator.Play("Jump");

                                    // The current value is shown; the next value goes only into
                                    // the change item.
                                    variableCurrent.text = string.Format("<color=yellow>{0}</color>", pData.variable);

                                    // add upgrade changes
                                    ChangeItem cItem = new ChangeItem();
                                    // A variable change carries the symbol over its background
                                    // rather than a gem icon.
                                    cItem.iconName = pData.iconSymbol;
                                    cItem.iconBg = pData.iconBg;
                                    cItem.gemType = null;
                                    cItem.prevValue = string.Format("{0}", pData.variable);
                                    cItem.newValue = string.Format("<color=yellow>{0}</color>", pNextData.variable);
                                    upgradeChanges.Add(cItem);

                                    // The description follows the next level when the variable
                                    // changes.
                                    variableDesc.text = pNextData.StatDesc;
                                    variableBg.color = colorUpgradeReady;
                                }
                                else
                                {
                                    lvlUpVariable.SetActive(false);

                                    variableCurrent.text = string.Format("<color=white>{0}</color>", pData.variable);
                                    variableDesc.text = pData.StatDesc;
                                    variableBg.color = colorNoUpgrade;
                                }

                                if (pData.charge != pNextData.charge)
                                {
                                    lvlUpCharge.SetActive(true);
                                    lvlUpChargeAnimator.Play("Jump");

                                    chargeCurrent.text = string.Format("<color=yellow>{0}</color>", pData.charge);
                                    chargeBg.color = colorUpgradeReady;

                                    // add upgrade changes
                                    ChangeItem cItem = new ChangeItem();
                                    cItem.iconName = pData.iconSymbol;
                                    cItem.iconBg = null;
                                    cItem.gemType = pData.icon;

                                    cItem.prevValue = string.Format("{0}", pData.charge);
                                    cItem.newValue = string.Format("<color=yellow>{0}</color>", pNextData.charge);

                                    upgradeChanges.Add(cItem);
                                }
                                else
                                {
                                    lvlUpCharge.SetActive(false);

                                    chargeCurrent.text = string.Format("<color=white>{0}</color>", pData.charge);
                                    chargeBg.color = colorNoUpgrade;
                                }
                            }
                            else
                            {
                                // No next level or not enough creature: both stats in white on the
                                // no-upgrade colour.
                                lvlUpVariable.SetActive(false);
                                lvlUpCharge.SetActive(false);

                                variableCurrent.text = string.Format("<color=white>{0}</color>", pData.variable);
                                variableDesc.text = pData.StatDesc;
                                variableBg.color = colorNoUpgrade;

                                chargeCurrent.text = string.Format("<color=white>{0}</color>", pData.charge);
                                chargeBg.color = colorNoUpgrade;
                            }
                            break;
                        }
                }
            }
            else
            {
                // This layout never adds change items and never sets goCharge, which keeps
                // whatever state an earlier active Reload left.
                switch ((pNextData ?? pData).variable)
                {
                    // obstacle condition
                    case 0:
                        {
                            // Obstacle: hide the stat panel and show only the description.
                            goVariable.SetActive(false);


                            goDescription.SetActive(true);
                            descText.text = pData.Desc;
                            break;
                        }
                    default:
                        {
                            // Powerup: replace the description with the variable panel.
                            goDescription.SetActive(false);
                            goVariable.SetActive(true);

                            if (_enoughCreature && pNextData != null)
                            {
                                if (pNextData.variable != pData.variable)
                                {
                                    lvlUpVariable.SetActive(true);
                                    lvlUpVarAnimator.Play("Jump");

                                    // Values over 99 are stored in hundredths of a percent, for
                                    // example 1500 becomes "15%".
                                    if (pData.variable > 99)
                                    {
                                        // Dividing by 100f keeps fractions, so 1550 shows as
                                        // "15.5%".
                                        variableCurrent.text = string.Format("<color=yellow>{0}%</color>", (pData.variable / 100f));
                                    }
                                    else
                                    {
                                        variableCurrent.text = string.Format("<color=yellow>{0}</color>", pData.variable);
                                    }

                                    variableDesc.text = pNextData.StatDesc;
                                    variableBg.color = colorUpgradeReady;
                                }
                                else
                                {
                                    lvlUpVariable.SetActive(false);
                                    if (pData.variable > 99)
                                    {
                                        variableCurrent.text = string.Format("<color=white>{0}%</color>", (pData.variable / 100f));
                                    }
                                    else
                                    {
                                        variableCurrent.text = string.Format("<color=white>{0}</color>", pData.variable);
                                    }
                                    variableDesc.text = pData.StatDesc;
                                    variableBg.color = colorNoUpgrade;
                                }
                            }
                            else
                            {
                                lvlUpVariable.SetActive(false);

                                if (pData.variable > 99)
                                {
                                    variableCurrent.text = string.Format("<color=white>{0}%</color>", (pData.variable / 100f));
                                }
                                else
                                {
                                    variableCurrent.text = string.Format("<color=white>{0}</color>", pData.variable);
                                }
                                variableDesc.text = pData.StatDesc;
                                variableBg.color = colorNoUpgrade;
                            }
                            break;
                        }
                }
            }
        }
    }
}
