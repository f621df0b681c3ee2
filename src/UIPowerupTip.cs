/*
 * Fills the tooltip's title, description and lock line. Type 0 reads ObstacleData and any other
 * type reads PowerUpData. goLocked is set before the lookup, so it follows isLocked even when no
 * data is found.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPowerupTip : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public GameObject goLocked;

    public TextMeshProUGUI locked;

    public TextMeshProUGUI title;
    public TextMeshProUGUI desc;

    public GameObject goActive;
    public GameObject goPassive;

    public void SetPowerup (string powerupName, int type, bool isLocked)
    {
        goLocked.SetActive(isLocked);

        if (type == 0)
        {
            ObstacleData oData = ObstacleData.Get(powerupName);
            if (oData != null)
            {
                // The unlock level is written only when locked; otherwise the lock text keeps its
                // previous value.
                if (isLocked) {
                    locked.text = string.Format("UNLOCKS AT LEVEL {0}", oData.unlock_level);
                }
                title.text = string.Format ("{0}", oData.Title);
                desc.text = string.Format("{0}", oData.Desc);
            }
            else {
                // With no data, title and description keep their previous text.
                Debug.Log("odata is null");
            }
        }
        else
        {
            PowerUpData pData = PowerUpData.Get(powerupName);
            if (pData != null)
            {
                if (isLocked) {
                    locked.text = string.Format("UNLOCKS AT LEVEL {0}", pData.unlock_level);
                }
                title.text = string.Format("{0}", pData.Title);
                desc.text = string.Format("{0}", pData.Desc);
            }
        }
    }

    /// <summary>
    /// Sets the texts directly, with no data lookup and no change to the lock display.
    /// </summary>
    public void SetPowerupTip (string strTitle, string strDesc)
    {
        title.text = strTitle;
        desc.text = strDesc;
    }
}
