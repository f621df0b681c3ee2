/*
 * Shows a goal popup with a title, a description and an icon, opening the popup before filling it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NewGoalPopup : BasePopup<NewGoalPopup>
{
    public Image icon;
    public TextMeshProUGUI title;
    public TextMeshProUGUI desc;

    public static void Open(string strTitle, string strDesc, OBJECTIVE_TYPE type)
    {
        _popup.OpenPopup();
        _popup.ReloadInfo (strTitle, strDesc, type);
    }

    public static void Open(string strTitle, string strDesc, OBJECTIVE_TYPE type, OnPopupClose callback)
    {
        _popup.OpenPopup(callback);
        _popup.ReloadInfo (strTitle, strDesc, type);
    }

    /// <summary>
    /// Only the two power gem types change the icon; any other type keeps whatever sprite the icon
    /// already shows.
    /// </summary>
    void ReloadInfo(string strTitle, string strDesc, OBJECTIVE_TYPE type)
    {
        if (type == OBJECTIVE_TYPE.POWERGEM_BOMB)
        {
            icon.sprite = Configure.PowerGemBombSprite();
        }
        else if (type == OBJECTIVE_TYPE.POWERGEM_SWEEP)
        {
            icon.sprite = Configure.PowerGemSweepSprite();
        }

        title.text = strTitle;
        desc.text = strDesc;
    }
}
