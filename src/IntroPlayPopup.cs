/*
 * Plays the versus intro between the player's team and the opponent's team, then closes on its
 * own. OnOpen schedules Hide for 3 seconds later. Hide plays each assigned tween in reverse and
 * closes the popup another 0.5 seconds after that, about 3.5 seconds after opening. The close
 * callback passed to Open runs through OpenPopup.
 */
using UnityEngine;
using TMPro;

public class IntroPlayPopup : BasePopup<IntroPlayPopup>
{
	[Header("[ Play Info]")]
	public UIIntroTeamSlot	myTeam;
	public UIIntroTeamSlot	opponentTeam;
	public GameObject		goVS;

	[Header("[ Tween Closing ]")]
	public TweenPosition	twMyTeam;
	public TweenPosition	twOppTeam;
	public TweenScale		twVS;
	public TweenScale		twMyBanner;
	public TweenScale		twOppBanner;

	public static void Open(SproutCharacter myChar, SproutCharacter oppChar, OnPopupClose callback)
	{
		if (_popup != null)
		{
			_popup.ReloadInfo(myChar, oppChar);
			_popup.OpenPopup(callback, null);
		}
	}

	private void ReloadInfo(SproutCharacter myChar, SproutCharacter oppChar)
	{
		myTeam.userName.text = myChar.userName;
		opponentTeam.userName.text = oppChar.userName;

        myTeam.SetCreatures(myChar.userCreatures);
		// The extra true argument marks the opponent slot, unlike the player's slot above.
		opponentTeam.SetCreatures(oppChar.userCreatures, true);
	}

	private void Hide()
	{
		if (twMyTeam != null)
			twMyTeam.PlayReverse();

		if (twOppTeam != null)
			twOppTeam.PlayReverse();

		if (twMyBanner != null)
			twMyBanner.PlayReverse();

		if (twOppBanner != null)
			twOppBanner.PlayReverse();

		if (twVS != null)
			twVS.PlayReverse();

		// Invoke finds the method by its name string, so renaming ClosePopup or Hide would break
		// these delayed calls.
		Invoke("ClosePopup", 0.5f);
	}

	#region [ Overrided ]
	protected override void OnOpen()
	{
		base.OnOpen();

		Invoke("Hide", 3f);
	}
	#endregion
}
