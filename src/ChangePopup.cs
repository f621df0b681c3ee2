/*
 * A rename popup. Opening it shows the current name as the field's placeholder and empties the
 * field. Confirming trims the input and rejects a blank name locally. Any other name goes to the
 * server, and the reply's errno decides the outcome: on success the lobby reloads and the popup
 * closes, on a network error a connection warning shows, and on any other code the name is
 * reported as unavailable.
 */
using UnityEngine.UI;

/// <summary>
/// Renames the player: the typed name goes to the server, which keeps names unique.
/// </summary>
public class ChangePopup : BasePopup<ChangePopup>
{
    public InputField inputName;

    protected override void OnOpen()
    {
        inputName.placeholder.GetComponent<Text>().text = AccountManager.CurrentUser.UserName;
        inputName.text = string.Empty;
    }

    public void OnConfirmPressed()
    {
        // Trimming means a name made only of spaces counts as empty and is refused before any
        // request is sent.
        string name = inputName.text.Trim();
        if (string.IsNullOrEmpty(name))
        {
            WarningPopup.Open("ERROR_TITLE_GENERAL", "Please enter a name.");
            return;
        }

        ApiSender.Instance.P_USER_CHANGE_NAME(name, delegate (JSONObject recv)
        {
            int errno = (int)recv["errno"].n;
            if (errno == ReturnCode.OK)
            {
                // The reload runs only when a LobbyStage instance exists; the popup closes either
                // way.
                if (LobbyStage.Instance != null)
                    LobbyStage.Instance.Reload();
                ClosePopup();
            }
            else if (errno == ReturnCode.ERR_NETWORK)
            {
                WarningPopup.Open("ERROR_TITLE_CONNECTION", "ERROR_UNKOWN");
            }
            else
            {
                WarningPopup.Open("ERROR_TITLE_GENERAL", "This name is not available.");
            }
        });
    }
}
