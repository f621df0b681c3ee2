using UnityEngine;

public class InspiringPopup : BasePopup<InspiringPopup>
{
	public GameObject[]		ratings;

	public static void Open(int encouraging)
	{
		// 이미 팝업이 열려있다면?
		if (IsOpen == true)
		{
			return;
		}

		if (_popup != null)
		{
			// encouraging indexes ratings directly and must be within its bounds.
			_popup.ratings[encouraging].SetActive(true);
			Open();
		}
	}

	protected override void OnOpen()
	{
		// Closes one second after opening; ClosePopup hides the popup and resets the ratings in
		// OnClose.
		Invoke("ClosePopup", 1f);
	}

	protected override void OnClose()
	{
		for (int cnt=0; cnt<ratings.Length; ++cnt)
			ratings[cnt].SetActive(false);
	}
}
