/*
 * Shows the settings toggles and writes each change back to where it is stored. Init loads the
 * minimap flag from PlayerPrefs, music and effects from AudioManager, and power-gem swap from
 * Configure, then shows the account serial and hides three extra buttons. Each toggle handler
 * writes its state back to the same place. The remaining buttons open other popups, reset local
 * data, or send server calls.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using OK;

public class SettingPopup : BasePopup<SettingPopup> {

    /// <summary>
    /// This static flag lets other code read the minimap setting without a popup instance;
    /// OnMinimapChanged sets it.
    /// </summary>
    static public bool IsMinimapOn;

    public Toggle musicToggle;
    public Toggle sfxToggle;
    public Toggle powerSwapToggle;

    public GameObject goUnlockAllCreatures;
    public GameObject goStageList;
    public GameObject goCompletePvEFTUE;

    public Toggle minimap;
    public TextMeshProUGUI acctID;

    protected override void Init()
    {
        base.Init();

        // Any positive stored value means on, and a missing key reads as 0, which means off. Only
        // the on case touches the toggle, so otherwise it keeps its scene value.
        int iShow = PlayerPrefs.GetInt("ShowMinimap", 0);
        if(iShow > 0)
        {
            minimap.isOn = true;
        }
        musicToggle.isOn = AudioManager.Instance.MusicOn > 0;
        sfxToggle.isOn = AudioManager.Instance.SFxOn > 0;
        powerSwapToggle.isOn = Configure.Instance.powerGemSwapActive;

        acctID.text = AccountManager.CurrentUser.AccountSN;

        // These three objects are hidden on every Init.
        goUnlockAllCreatures.SetActive(false);
        goCompletePvEFTUE.SetActive(false);
        goStageList.SetActive(false);
    }

    public void OnResetPressed()
    {
        // Deletes every PlayerPrefs key, including ShowMinimap, resets FTUE, and then returns to
        // login.
        PlayerPrefs.DeleteAll();
        FTUE.ResetAll();
        SceneLoading.MoveLogin();
    }

    public void OnChangeNamePressed()
    {
        ChangePopup.Open();
    }
    
    public void OnMinimapChanged()
    {
        if(minimap.isOn)
        {
            IsMinimapOn = true;
            // Stored as 1 or 0 to match the greater-than-zero check in Init.
            PlayerPrefs.SetInt("ShowMinimap", 1);
        }
        else
        {
            IsMinimapOn = false;
            PlayerPrefs.SetInt("ShowMinimap", 0);
        }
    }

    public void OnMusicChanged()
    {
        if (musicToggle.isOn) {
            // AudioManager holds these as ints, and Init treats any value above 0 as on.
            AudioManager.Instance.MusicOn = 1;
        } else {
            AudioManager.Instance.MusicOn = 0;
        }

    }

    public void OnFxChanged()
    {
        if (sfxToggle.isOn) {
            AudioManager.Instance.SFxOn = 1;
        } else {
            AudioManager.Instance.SFxOn = 0;
        }
    }

    public void OnPowerSwapChanged()
    {
        if (powerSwapToggle.isOn) {
            Configure.Instance.powerGemSwapActive = true;
        } else {
            Configure.Instance.powerGemSwapActive = false;
        }
    }

    public void OnAppReviewPressed()
    {
        // The review popup opens before this popup closes.
        AppReviewPopup.Open();
        ClosePopup();
    }

    public void OnCSPressed()
    {
        ToyManager.Instance.ShowHelpCenter();
    }

    public void OnTestPvEPressed()
    {
        ClosePopup();
        NewPvEPopup.Open();
    }

    public void OnCompletePvEFTUEPressed()
    {
        // Sends four finish-stage calls, each only after the previous reply arrives, and then
        // moves to login. None of the replies is checked.
        ApiSender.Instance.P_USER_FINISH_PVE_STAGE (5, true, 0, 0,
        0, 0, 0, 0, 
        new OnApiCallBack(delegate(JSONObject recv1) {
            ApiSender.Instance.P_USER_FINISH_PVE_STAGE (8, true, 0, 0,
            0, 0, 0, 0, 
            new OnApiCallBack(delegate(JSONObject recv2) {
                ApiSender.Instance.P_USER_FINISH_PVE_STAGE (15, true, 0, 0,
                0, 0, 0, 0, 
                new OnApiCallBack(delegate(JSONObject recv3) {
                        ApiSender.Instance.P_USER_FINISH_PVE_STAGE (20, true, 0, 0,
                        0, 0, 0, 0, 
                        new OnApiCallBack(delegate(JSONObject recv4) {
                            SceneLoading.MoveLogin();
                        })
                        );
                })
                );
        })
        );
        })
        );
    }

    public void OnUlockAllCreatures()
    {
        // The result is only logged: success and network errors print a message, and any other
        // code is silent.
        ApiSender.Instance.P_USER_UNLOCK_ALL_CREATURE(
            new OnApiCallBack(delegate(JSONObject recv) {
            if ((int)recv["errno"].n == ReturnCode.OK) {
                Debug.Log("Unlocked all creatures successfully");
            } else if ((int)recv["errno"].n == ReturnCode.ERR_NETWORK) {
                Debug.Log("Login ERR_NETWORK : " + recv.ToString());
            }
            })
            );
    }
}
