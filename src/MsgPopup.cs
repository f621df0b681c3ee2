/*
 * Shows a popup whose single text line is the localized string for a key, set right after the
 * popup opens.
 */
using UnityEngine;
using TMPro;

public class MsgPopup : BasePopup<MsgPopup>
{
    public TextMeshProUGUI msg;
    
    public static void Open(string msgKey, OnPopupClose callback)
    {
        if (_popup != null)
        {
            _popup.OpenPopup(callback);
            _popup.ReloadInfo(msgKey);
        }
    }

    void ReloadInfo(string msgKey)
    {
        msg.text = LocalizationData.Get(msgKey);
    }
}
