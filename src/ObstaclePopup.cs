/*
 * Fills a popup with an obstacle's icon, title and tutorial text, opening the popup first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ObstaclePopup : BasePopup<ObstaclePopup>
{
    public Image icon;
    public TextMeshProUGUI title;
    public TextMeshProUGUI desc;

    public static void Open(ObstacleData oData)
    {
        _popup.OpenPopup();
        _popup.ReloadInfo (oData);
    }

    public static void Open(ObstacleData oData, OnPopupClose callback)
    {
        _popup.OpenPopup(callback);
        _popup.ReloadInfo (oData);
    }

    void ReloadInfo(ObstacleData oData)
    {
        // The icon comes from a SpriteRenderer asset loaded through CachedResources at the
        // icon_symbol path; only its sprite is used.
        icon.sprite = CachedResources.Load<SpriteRenderer>(oData.icon_symbol).sprite;
        title.text = oData.Title;
        desc.text = oData.TutorialDesc;
    }
}
