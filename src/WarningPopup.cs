/*
 * Warning dialog whose title and message arrive as localization keys; Open shows it and sets both
 * texts from LocalizationData, and does nothing while no instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;


public class WarningPopup : BasePopup<WarningPopup> {
	public TextMeshProUGUI title;
	public TextMeshProUGUI msg;

	public static void Open(string titleKey, string msgKey) {
		if (_popup != null) {
            _popup.OpenPopup();
            _popup.ReloadInfo(titleKey, msgKey);
		}	
	}

	private void ReloadInfo(string titieKey, string msgKey) {
        title.text = LocalizationData.Get(titieKey);
        msg.text = LocalizationData.Get(msgKey);
	}
}
