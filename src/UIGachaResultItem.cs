/*
 * Fills one gacha result row. For a creature it shows the icon, name and amount and, if the user
 * owns it, a card progress bar toward the next level. The out flag bLevUp is true only when the
 * owned creature is below level 13 and has enough cards. Gold and gem rows hide the status area
 * and use fixed sprites. Any other type only hides the level-up marker.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIGachaResultItem : MonoBehaviour
{
    public Image rewardIcon;
    public TMPro.TextMeshProUGUI rewardName;
    public TMPro.TextMeshProUGUI rewardCount;

    [Header("[ Qty & Lv]")]
    public GameObject goProgressBase;
    public Image activeProgress;
    public GameObject goLevelUp_normal;
    public GameObject goLevelUp;
    public GameObject goStatus;

    public TMPro.TextMeshProUGUI count;

    public Animator levelUpAnimator;

    public void SetInfo(GachaResult type, GachaCreature gCreature, int getCount, out bool bLevUp)
    {
        // Reset first so a reused row does not keep an earlier level-up state.
        goLevelUp.SetActive(false);
        bLevUp = false;
        if (type == GachaResult.Creature)
        {
            if (gCreature != null)
            {
                SpriteRenderer icon = Resources.Load<SpriteRenderer>(gCreature.cData.icon);
                rewardIcon.overrideSprite = icon.sprite;
                rewardName.text = gCreature.cData.Title;
                rewardCount.text = string.Format("x{0}", getCount);

                // The user's copy is looked up by creature name; null means it is not owned, and
                // the status area is hidden.
                UserCreature creature = AccountManager.CurrentUser.GetCreature(gCreature.name);
                if (creature != null)
                {
                    // Creatures at level 13 or above show MAX with no progress bar update.
                    if (creature.level < 13) // 레벨 최대가 13.
                    {
                        // Card and gold costs for the next level come from UpgradeData, keyed by
                        // the current level.
                        int maxCard = UpgradeData.GetNextCostCard(creature.level);
                        int maxGold = UpgradeData.GetNextCostGold(creature.level);

                        count.text = string.Format("{0}/{1}", creature.count, maxCard);

                        if (creature.count >= maxCard)
                        {
                            goLevelUp.SetActive(true);
                            // Gold must be strictly greater than the cost to trigger "Jump".
                            // Otherwise "Stop" is sent only while layer 0 is in the Jump state.
                            if (AccountManager.CurrentUser.CurrentGold > maxGold)
                            {
                                levelUpAnimator.SetTrigger("Jump");
                            }
                            else
                            {
                                if (levelUpAnimator.GetCurrentAnimatorStateInfo(0).IsName("Jump"))
                                {
                                    levelUpAnimator.SetTrigger("Stop");
                                }
                            }

                            goLevelUp_normal.SetActive(false);
                            // The sprite is taken from an Image prefab in Resources to switch the
                            // bar to its upgrade-ready look.
                            activeProgress.overrideSprite = Resources.Load<Image>("Prefabs/Sprites/UI/bar_upgrade_active").sprite;
                            bLevUp = true;
                        }
                        else
                        {
                            goLevelUp.SetActive(false);
                            goLevelUp_normal.SetActive(true);
                            activeProgress.overrideSprite = Resources.Load<Image>("Prefabs/Sprites/UI/bar_upgrade_base").sprite;
                        }

                        // Fill is cards over cost, e.g. 15 of 20 cards gives 0.75.
                        activeProgress.fillAmount = creature.count / (float)maxCard;
                    }
                    else
                    {
                        count.text = string.Format("MAX");
                        goLevelUp.SetActive(false);
                        goLevelUp_normal.SetActive(true);
                    }
                }
                else
                {
                    goStatus.SetActive(false);
                }
            }
        }
        else if (type == GachaResult.Gold)
        {
            goStatus.SetActive(false);
            // Gold and gem rows have no card progress, so the status area is hidden and a fixed
            // reward sprite is used.
            rewardIcon.overrideSprite = Resources.Load<Image>("Prefabs/Sprites/UI/gacha_gold").sprite;
            rewardName.text =string.Format("Gold");
            rewardCount.text = string.Format("x{0}", getCount);
        }
        else if (type == GachaResult.Gem)
        {
            goStatus.SetActive(false);
            rewardIcon.overrideSprite = Resources.Load<Image>("Prefabs/Sprites/UI/gacha_gem").sprite;
            rewardName.text = string.Format("Gem");
            rewardCount.text = string.Format("x{0}", getCount);
        }
    }
}
