/*
 * Shows the creature unlocked at each of eleven tiers and marks each tier locked or unlocked
 * against the player's PvE stage number. The view is rebuilt on every open. Tier i uses
 * stage(i+1)_creatures, CreatureUnlockData.Get(i) and entry i of each tier array. Those arrays
 * therefore need at least eleven entries, and each stage array needs at least one slot.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CreatureUnlockPopup : BasePopup<CreatureUnlockPopup>
{
    [Header("[ Unlock Creatures each tier ]")]
    public UICreatureSlot[] default_creatures;
    public UICreatureSlot[] stage1_creatures;
    public UICreatureSlot[] stage2_creatures;
    public UICreatureSlot[] stage3_creatures;
    public UICreatureSlot[] stage4_creatures;
    public UICreatureSlot[] stage5_creatures;
    public UICreatureSlot[] stage6_creatures;
    public UICreatureSlot[] stage7_creatures;
    public UICreatureSlot[] stage8_creatures;
    public UICreatureSlot[] stage9_creatures;
    public UICreatureSlot[] stage10_creatures;
    public UICreatureSlot[] stage11_creatures;
    public Image[] tierBackgrounds;
    public TextMeshProUGUI[] tier_unlocks;
    public GameObject[] goTierUnlock;
    public GameObject[] goTierUnlocked;

    /// <summary>
    /// Per-tier slot lists rebuilt by Reload; only the first slot of each tier is filled.
    /// </summary>
    private List<List<UICreatureSlot>> _tierCreatures = new List<List<UICreatureSlot>>();

    protected override void OnOpen()
	{
        base.OnOpen();

        // Rebuilt on every open, so tiers the player has unlocked since show as unlocked.
        Reload();
    }

    private void Reload()
	{
        var pvpWinCnt = AccountManager.CurrentUser.PvpWinCnt;

        // Cleared first so that repeated opens do not append a second set of tiers.
        _tierCreatures.Clear();

        _tierCreatures.Add(new List<UICreatureSlot>(stage1_creatures));
        _tierCreatures.Add(new List<UICreatureSlot>(stage2_creatures));
        _tierCreatures.Add(new List<UICreatureSlot>(stage3_creatures));
        _tierCreatures.Add(new List<UICreatureSlot>(stage4_creatures));
        _tierCreatures.Add(new List<UICreatureSlot>(stage5_creatures));
        _tierCreatures.Add(new List<UICreatureSlot>(stage6_creatures));
        _tierCreatures.Add(new List<UICreatureSlot>(stage7_creatures));
        _tierCreatures.Add(new List<UICreatureSlot>(stage8_creatures));
        _tierCreatures.Add(new List<UICreatureSlot>(stage9_creatures));
        _tierCreatures.Add(new List<UICreatureSlot>(stage10_creatures));
        _tierCreatures.Add(new List<UICreatureSlot>(stage11_creatures));

        for (int i = 0; i < _tierCreatures.Count; i++)
        {
            var cData = CreatureUnlockData.Get(i);
            var bLocked = false;
            // An unlocked tier gets a white background and the unlocked marker. A locked tier is
            // grayed and labelled with the stage that unlocks it, for example Stage 5.
            if (cData.IsUnLocked(AccountManager.CurrentUser.PvEStageNo))
            {
                tierBackgrounds[i].color = Color.white;
                goTierUnlocked[i].SetActive(true);
                goTierUnlock[i].SetActive(false);
            }
            else
            {
                tierBackgrounds[i].color = new Color32(152, 152, 152, 255);
                goTierUnlocked[i].SetActive(false);
                goTierUnlock[i].SetActive(true);
                tier_unlocks[i].text = "Stage " + cData.stage_no;
                bLocked = true;
            }
            
            // The icon shown is the tier creature's level 1 icon.
            var creature = CreatureData.Get(cData.creature, 1);
            if (creature != null)
            {
                var avatarItem = Resources.Load<SpriteRenderer>(creature.icon);
                _tierCreatures[i][0].icon.sprite = avatarItem.sprite;

                // The material is reset before the locked check, so a slot grayed on an earlier
                // open shows in colour once its tier unlocks.
                _tierCreatures[i][0].icon.material = null;

                if (bLocked == true)
				{
                    _tierCreatures[i][0].icon.material = Configure.Instance.grayMaterial;
                }
            }
        }
    }
}
