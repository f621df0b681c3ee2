/*
 * Shows the items a chest gave: a gold row, a gem row and one row per creature. Open stores the
 * creature list, and OnOpen then rebuilds the rows from it. Rows from the previous opening are
 * destroyed first, so only the latest result is shown. Any creature upgrade swaps the OK button
 * for an edit-team button. Whether an upgraded creature is in the team decides if that button
 * scrolls to the team page.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaPopup : BasePopup<GachaPopup>
{
	// References
	public GameObject	goResult;
	public GameObject	goOk;
	public GameObject	goEditTeam;
	public GameObject	goBackButton;

	// values
	private bool							_bEditMyTeam;
	private List<GachaCreature>				_results;
	private List<GameObject> 				_goResultItems = new List<GameObject>();

	public static void Open(List<GachaCreature> results, OnPopupConfirm cb = null)
	{
		if (_popup != null)
		{
			_popup.SetResult(results);
			_popup.OpenPopup(null, cb);
		}
	}

	private void SetResult(List<GachaCreature> results)
	{
		_results = results;
	}

	#region [ Overrided ]
	protected override void OnOpen()
	{
		// 이전 결과 아이템 제거
		for (int cnt=0; cnt<_goResultItems.Count; ++cnt)
			Destroy(_goResultItems[cnt]);

		_goResultItems.Clear();

		_bEditMyTeam = false;
		bool isNew = false;

		// The gold and gem rows come from the account totals rather than from the results list,
		// and a zero amount adds no row.
		if (AccountManager.CurrentUser.openGachaGold > 0)
		{
			GameObject goResultItem = Util.AddChild(goResult, Resources.Load<GameObject>("Prefabs/UI/List/GachaResultItem"));
			UIGachaResultItem uiResultItem = goResultItem.GetComponent<UIGachaResultItem>();

			int nGold = AccountManager.CurrentUser.openGachaGold;
			bool bUpgraded = false;

			uiResultItem.SetInfo(GachaResult.Gold, null, nGold, out bUpgraded);
			_goResultItems.Add(goResultItem);
		}

		if (AccountManager.CurrentUser.openGachaGem > 0)
		{
			GameObject goResultItem = Util.AddChild(goResult, Resources.Load<GameObject>("Prefabs/UI/List/GachaResultItem"));
			UIGachaResultItem uiResultItem = goResultItem.GetComponent<UIGachaResultItem>();

			int nGem = AccountManager.CurrentUser.openGachaGem;
			bool bUpgraded = false;

			uiResultItem.SetInfo(GachaResult.Gem, null, nGem, out bUpgraded);
			_goResultItems.Add(goResultItem);
		}
		
		// _results must be set by Open before this runs; a null list would throw here.
		for (int cnt=0; cnt<_results.Count; ++cnt)
		{
			GameObject goResultItem = Util.AddChild(goResult, Resources.Load<GameObject>("Prefabs/UI/List/GachaResultItem"));
			UIGachaResultItem uiResultItem = goResultItem.GetComponent<UIGachaResultItem>();

			bool bUpgraded = false;

			uiResultItem.SetInfo(GachaResult.Creature, _results[cnt], _results[cnt].getCount, out bUpgraded);

			// Each row reports through its out parameter whether it raised the creature's grade.
			if (bUpgraded == true)
			{
				isNew = true;

				// My Team 에 등록된 크리쳐를 등급업했는가
				UserCreature userCreature = AccountManager.CurrentUser.GetTeam(_results[cnt].name);
				if (userCreature != null)
				{
					_bEditMyTeam = true;
				}
			}

			_goResultItems.Add(goResultItem);
		}
		
		// Any upgrade in the batch shows the edit-team button instead of OK.
		if (isNew)
		{
			goOk.SetActive(false);
			goEditTeam.SetActive(true);
		}
		else
		{
			goOk.SetActive(true);
			goEditTeam.SetActive(false);
		}

		goBackButton.SetActive(true);
	}

	protected override void OnClose()
	{
		GachaStage.Hide();
	}
	#endregion

	#region [ Callback ]
	public void OnEditTeamPressed()
	{
		ClosePopup();

		// The scroll is skipped only when an upgraded creature was in the team and the upgrade
		// tutorial is still available.
		if (_bEditMyTeam == false || FTUEPopup.AvailableUpgradeFTUE == false)
		{
			UnityEventManager.TriggerIntEvent("PageScroll", (int)SCROLL_TYPE.MAIN_TEAM);
		}
	}
	#endregion
}
