/*
 * Shows a greeting line for a stage. The first greeting after login may fall back to a random line
 * and shows the tap particle; later greetings use only the stage's own line. The popup closes
 * itself when there is no line to show.
 */
using UnityEngine;
using TMPro;

public class GreetingPopup : BasePopup<GreetingPopup>
{
	public static bool IsLoggedIn = false;
	public TextMeshProUGUI msg;

	public GameObject		tapParticle;

	public static void Open(int stage)
	{
		if (_popup != null)
		{
			// The popup opens before ReloadInfo because ReloadInfo may close it again when there
			// is no greeting.
			_popup.OpenPopup(null, null);
			_popup.ReloadInfo(stage);
		}
	}

	private void ReloadInfo(int stage)
	{
		if (IsLoggedIn == true)
		{
			GreetingData greeting = GreetingData.Get(stage);
			// 다음 스테이지가 지정한 멘트가 없을 경우 랜덤멘트
			{
				if (greeting == null)
					greeting = GreetingData.GetRandom();
			}

			if (greeting == null)
			{
				ClosePopup();
			}
			else
			{
				msg.text = greeting.Message;
				tapParticle.SetActive(true);
			}

			// Clearing the flag limits the random fallback and the particle to one greeting per
			// login.
			IsLoggedIn = false;
		}
		else
		{
			GreetingData greeting = GreetingData.Get(stage);
			if (greeting == null)
			{
				ClosePopup();
			}
			else
			{
				msg.text = greeting.Message;
				tapParticle.SetActive(false);
			}
		}
	}
}
