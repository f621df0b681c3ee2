/*
 * Shows either a titled message closed by the OK button, or an untitled message that closes itself
 * after a set time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class NotiPopup : BasePopup<NotiPopup>
{
    public Text txtTitle;
    public Text txtDesc;
    
    public static void Open(string title, string msg, OnPopupConfirm cb = null)
    {
        if (_popup != null)
        {
            // The optional cb is passed as the confirm callback; no close callback is passed.
            _popup.OpenPopup(null, cb);
            _popup.ReloadInfo(title, msg);
        }
    }

    public static void Display(string msg, float duration)
    {
        if (_popup != null)
        {
            _popup.OpenPopup();
            _popup.DisplayMessage(msg, duration);
        }
    }

    void ReloadInfo(string title, string msg)
    {
        txtTitle.text = title;
        txtDesc.text = msg;
    }

    void DisplayMessage(string msg, float duration)
    {
        txtTitle.text = string.Empty;
        txtDesc.text = msg;

        // RunClose waits the given number of seconds in scaled time, then closes the popup.
        StartCoroutine(RunClose(duration));
    }

    IEnumerator RunClose(float duration)
    {
        yield return new WaitForSeconds(duration);

        ClosePopup();
    }

    public void OnOkPressed()
    {
        ClosePopup();
    }
}
