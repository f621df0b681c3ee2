/*
 * Fills one arena tier row from a PvPData record and switches it between an active and a
 * grayed-out look. SetInfo treats rank_req 0 as the training tier with fixed texts. Any other tier
 * shows its title, a requirement such as "1200+" and a bonus such as "+15% Chest Rewards".
 * setArenaInactive and setArenaActive recolour the same six images and three texts, so the two
 * stay symmetric.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIArenaTierItem : MonoBehaviour
{
    public TMPro.TextMeshProUGUI medal;
    public TMPro.TextMeshProUGUI reward;
    public TMPro.TextMeshProUGUI arenaRank;
    public Image arenaIcon;

    public Image arenaBacking;
    public Image chestIcon;
    public Image rewardBacking;
    public Image rankBacking;
    public Image medalIcon;

    public GameObject fxNewParticle;

    private PvPData _pvpData;

    public void SetInfo(PvPData pData)
    {
        _pvpData = pData;
        // rank_req 0 marks the training tier, which has no medal requirement and no chest bonus.
        if (pData.rank_req == 0)
        {
            medal.text = string.Format("None", pData.rank_req);
            reward.text = string.Format("No Bonus", pData.bonus_reward);
            arenaRank.text = string.Format("TRAINING");
        }
        else
        {
            arenaRank.text = string.Format("{0}", pData.ArenaTitle);
            medal.text = string.Format("{0}+", pData.rank_req);
            reward.text = string.Format("+{0}% Chest Rewards", pData.bonus_reward);
        }

        // The map icon prefab is looked up by pData.map; if it fails to load, the sprite from an
        // earlier SetInfo call stays.
        Image icon = CachedResources.Load<Image>(string.Format("Prefabs/UI/MapIcons/{0}", pData.map));
        if(icon != null)
        {
            arenaIcon.overrideSprite = icon.sprite;
        }
    }

    public void setArenaInactive()
    {
        // Every image gets the shared gray material from Configure and every text turns grey,
        // dimming the whole row.
        arenaBacking.material = Configure.Instance.grayMaterial;
        rankBacking.material = Configure.Instance.grayMaterial;
        rewardBacking.material = Configure.Instance.grayMaterial;
        chestIcon.material = Configure.Instance.grayMaterial;
        arenaIcon.material = Configure.Instance.grayMaterial;
        medalIcon.material = Configure.Instance.grayMaterial;
        medal.color = Color.grey;
        reward.color = Color.grey;
        arenaRank.color = Color.grey;
    }

    public void setArenaActive()
    {
        // Clearing the material to null returns each image to the default UI material.
        arenaBacking.material = null;
        rankBacking.material = null;
        rewardBacking.material = null;
        chestIcon.material = null;
        arenaIcon.material = null;
        medalIcon.material = null;
        // Colour channels are written as byte values over 255 to fit Color's 0–1 range, e.g. 229 /
        // 255 ≈ 0.898.
        medal.color = new Color(255 / 255.0f, 229 / 255.0f, 95 / 255.0f);
        reward.color = new Color(255 / 255.0f, 255 / 255.0f, 255 / 255.0f);
        arenaRank.color = new Color(255 / 255.0f, 227 / 255.0f, 0 / 255.0f);
    }
}
