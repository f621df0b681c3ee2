using UnityEngine.UI;
using TMPro;

/// <summary>
/// Renames the player: the typed name goes to the server, which keeps names unique.
/// </summary>
public class ChangePopup : BasePopup<ChangePopup>
{
    public const int MAX_NAME_LENGTH = 16;

    public InputField inputName;
    public TextMeshProUGUI nameLength;

    protected override void OnOpen()
    {
        inputName.characterLimit = MAX_NAME_LENGTH;
        inputName.placeholder.GetComponent<Text>().text = AccountManager.CurrentUser.UserName;
        OnNameChanged(string.Empty);
    }

    /// <summary>
    /// Bound to the input field's value change.
    /// </summary>
    public void OnNameChanged(string text)
    {
        inputName.text = text;
        nameLength.text = string.Format("({0}/{1})", inputName.text.Length, MAX_NAME_LENGTH);
    }

    public void OnConfirmPressed()
    {
        string name = inputName.text.Trim();
        if (string.IsNullOrEmpty(name))
        {
            WarningPopup.Open("ERROR_TITLE_GENERAL", "Please enter a name.");
            return;
        }

        Singleton<ApiSender>.Instance.P_USER_CHANGE_NAME(name, delegate (JSONObject recv)
        {
            int errno = (int)recv["errno"].n;
            if (errno == 0)
            {
                if (LobbyStage.Instance != null)
                    LobbyStage.Instance.Reload();
                ClosePopup();
            }
            else if (errno == -1)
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
