/*
 * Fills the current user's profile header with name, level, a level-progress bar and an experience
 * count.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProfilePopup : BasePopup<ProfilePopup>
{
	public TextMeshProUGUI title;

	public Image levelProgress1;

	public TextMeshProUGUI level;
	public TextMeshProUGUI exp;
	public TextMeshProUGUI wins;
	public TextMeshProUGUI creatureFounds;
	public TextMeshProUGUI rarestCreature;
	public TextMeshProUGUI biggestCombo;
	public TextMeshProUGUI fastestWin;

	protected override void OnOpen()
	{
		title.text = string.Format("{0}'s profile", AccountManager.CurrentUser.UserName);

		int currentExp = AccountManager.CurrentUser.CurrentExp;
		int currentLv = AccountManager.CurrentUser.CurrentLv;

		level.text = string.Format("{0}", currentLv);

		// The fill value comes from ExpData for the current level and experience.
		levelProgress1.fillAmount = ExpData.GetProgress(currentLv, currentExp);

		// Shows the two ExpData values as current over total, such as 40/100.
		exp.text = string.Format("{0}/{1}", ExpData.LastCurrent, ExpData.LastTotalCurrent);
	}
}
