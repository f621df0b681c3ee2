/*
 * Places a small button menu at a screen point and reports which button was pressed through a
 * one-shot callback. Open shows the swap button, labelled Equip, only when the selected creature
 * is not equipped; OpenTeam always shows it, labelled Swap. ChangeItem is a plain record of one
 * before-and-after value, used by the upgrade screens.
 */
using UnityEngine;
using TMPro;

public class ContextMenuPopup : BasePopup<ContextMenuPopup>
{
	public GameObject goContextButtons;
	public GameObject goSwapButton;
	public GameObject goSwapText;
	public TextMeshProUGUI swapText;

	private OnContextMenu _contextCallback;

	public static void Open(Vector3 vPos, OnContextMenu cb = null)
	{
		if (_popup != null)
		{
			_popup.ReloadInfo(vPos, cb);
			_popup.OpenPopup();
		}
	}

	public static void OpenTeam(Vector3 vPos, OnContextMenu cb = null)
	{
		if (_popup != null)
		{
			_popup.ReloadTeamInfo(vPos, cb);
			_popup.OpenPopup();
		}
	}

	private void ReloadInfo(Vector3 vPos, OnContextMenu cb)
	{
		_contextCallback = cb;
		goContextButtons.transform.position = vPos;

		if (UICreatureItem.IsSelectedEquipped == false)
		{
			goSwapButton.SetActive(true);
			goSwapText.SetActive(true);
		}
		else
		{
			goSwapButton.SetActive(false);
			goSwapText.SetActive(false);
		}

		swapText.text = "Equip";
	}

	private void ReloadTeamInfo(Vector3 vPos, OnContextMenu cb)
	{
		_contextCallback = cb;
		goContextButtons.transform.position = vPos;

		goSwapButton.SetActive(true);
		goSwapText.SetActive(true);

		swapText.text = "Swap";
	}

	public void OnCancelPressed()
	{
		ClosePopup();
		// Each handler closes the popup first, then reports its result once and drops the
		// callback, so a later press cannot reach a caller that has already been answered.
		if (_contextCallback != null)
		{
			_contextCallback(ContextMenuResult.NONE);
		}
		_contextCallback = null;
	}

	public void OnInfoPressed()
	{
		ClosePopup();
		if (_contextCallback != null)
		{
			_contextCallback(ContextMenuResult.INFO);
		}
		_contextCallback = null;
	}

	public void OnSwapPressed()
	{
		ClosePopup();
		if (_contextCallback != null)
		{
			_contextCallback(ContextMenuResult.SWAP);
		}
		_contextCallback = null;
	}
}

/// <summary>
/// Holds the before and after text for one stat change. newValue may carry rich-text colour tags,
/// and CreaturePopup leaves iconBg and gemType null.
/// </summary>
public class ChangeItem
{
	public string iconName;
	public string iconBg;
	public string gemType;

	public string prevValue;
	public string newValue;
}
