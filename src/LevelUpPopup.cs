/*
 * Shows the player's new level with a bounce and keeps the chest name, so the gacha button can
 * open that chest's stage.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class LevelUpPopup : BasePopup<LevelUpPopup>
{
	public TextMeshProUGUI level;

	private string	_chestName;

	public static void Open(string chestName)
	{
		if (_popup != null)
		{
			_popup.OpenPopup(null, null);
			_popup.ReloadInfo(chestName);
		}
	}

	private void ReloadInfo(string chestName)
	{
		// 기본 정보 초기화
		_chestName = chestName;

		level.text = AccountManager.CurrentUser.CurrentLv.ToString ();
		// Scales the level text up to 1.3 over half a second with a bouncing ease.
		level.transform.DOScale (1.3f, 0.5f).SetEase (Ease.OutBounce);
	}

	#region [ Callback ]
	public void OnGachaPressed()
	{
		GachaStage.Show(_chestName);
		ClosePopup();
	}
	#endregion
}
