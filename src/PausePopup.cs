/*
 * Pauses the match while open and, on quit, settles the PvE stage with the server before returning
 * to the lobby. The static Open must be used so ReloadPopup stores the started flag and sets
 * MatchPaused before the popup opens, and OnClose clears MatchPaused again.
 */
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PausePopup : BasePopup<PausePopup>
{
	public TextMeshProUGUI msg;

	private bool _bStarted;

	public static void Open(bool bStarted)
	{
        _popup.ReloadPopup(bStarted);

		_popup.OpenPopup();
	}

	private void ReloadPopup(bool bStarted)
	{
		_bStarted = bStarted;

		// The message shows only outside test mode and only for a stage that has started.
		if(ZenbeVik.IsTestMode == false && _bStarted)
		{
			msg.enabled = true;
		}
		else
		{
			msg.enabled = false;
		}

		ZenbeVik.MatchPaused = true;
	}

	protected override void OnClose()
	{
		base.OnClose();

        ZenbeVik.MatchPaused = false;
    }

	public void OnContinuePressed()
	{
		ClosePopup();
	}

	public void OnQuitPressed()
	{
		if (ZenbeVik.IsTestMode == false)
		{
            if (_bStarted)
            {
                // A started stage is reported as finished with false and all-zero results; the
                // reply is ignored.
                ApiSender.Instance.P_USER_FINISH_PVE_STAGE(PvEData.Current.stage_no, false, 0, 0, 0, 0, 0, 0, (JSONObject recv) =>
                {
                });
            }
            else
            {
                ApiSender.Instance.P_USER_RESTORE_PVE_STAGE((JSONObject recv) =>
                {
                    // On a network error the stage restore did not reach the server, so the heart
                    // is given back locally.
                    if ((int)recv["errno"].n == ReturnCode.ERR_NETWORK)
                        AccountManager.CurrentUser.RestoreHeart();
                });
            }
		}

        if (NetworkManager.IsConnected)
        {
            NetworkManager.Instance.OnLocalDisconnected();
        }

        // The board is cleared before the scene changes to the main lobby.
        PlayStage.Instance.ForceClearBoard();
        SceneLoading.MoveLobby((int)SCROLL_TYPE.MAIN);
	}
}
