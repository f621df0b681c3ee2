/*
 * Limits the name InputField to UserDef.MAX_NAME_TEXT characters and shows a "(typed/limit)"
 * counter, which starts at zero and is refreshed by OnNameChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FTUEChangeName  : MonoBehaviour {

  public InputField inputAccount;
  public TextMeshProUGUI nameLength;

  private void Start() {
    inputAccount.characterLimit = UserDef.MAX_NAME_TEXT;
    nameLength.text = string.Format("({0}/{1})", 0, UserDef.MAX_NAME_TEXT);
  }

  public void OnNameChanged() {
    // Counts characters in the field's current text.
    nameLength.text = string.Format("({0}/{1})", inputAccount.text.Length, UserDef.MAX_NAME_TEXT);
  }
}
