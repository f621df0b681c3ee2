/*
 * Shows one PvP tier: arena, localized title, medal requirement, chest bonus and map icon.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UIPvPTier : MonoBehaviour
{
    public TextMeshProUGUI arena;
    public TextMeshProUGUI title;
    public TextMeshProUGUI medal;
    public TextMeshProUGUI reward;
    public TextMeshProUGUI zapmax;
    public Image mapIcon;

    public GameObject fxNewParticle;

    private PvPData _pvpData;

    public void SetInfo(PvPData pData)
    {
        _pvpData = pData;
        arena.text = pData.ArenaTitle;
        title.text = LocalizationData.Get(pData.title);

        // A rank_req of 0 means no requirement; otherwise rank_req 400 with bonus_reward 10 shows
        // "400+" and "10% more rewards from Chests".
        if (pData.rank_req == 0)
        {
            medal.text = string.Format("None");
            reward.text = string.Format("No Bonus");
        }
        else
        {
            medal.text = string.Format("{0}+", pData.rank_req);
            reward.text = string.Format("{0}% more rewards from Chests", pData.bonus_reward);
        }

        Image newIcon = CachedResources.Load<Image>(string.Format("Prefabs/UI/MapIcons/{0}", pData.map));
        // If the map icon prefab is not found, the previous sprite stays.
        if (newIcon != null)
        {
            mapIcon.overrideSprite = newIcon.sprite;
        }
    }

    public void OnMapPressed()
    {
    }
}
