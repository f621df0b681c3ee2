/*
 * Shows the chest in one slot and lets the player start its timed unlock or open it early for
 * gems. The static entry points act on the single instance in _popup and do nothing when it is
 * absent. Open must come first. ReloadInfo stores the slot, the state and the chest, chooses which
 * buttons to show, and works out the finish time for a chest that is already unlocking. OnUpdate
 * then redraws the countdown and the gem price on each call, but only while the state is
 * UNLOCKING.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class ChestInfoPopup : BasePopup<ChestInfoPopup>
{
	[Header("[ Chest Info ]")]
	public Image iconChest;
	public TextMeshProUGUI arena;
	public TextMeshProUGUI title;
	public TextMeshProUGUI gold;
	public TextMeshProUGUI creature;
	public TextMeshProUGUI remainTime;
	public TextMeshProUGUI unlockTime;
	public TextMeshProUGUI price;
	public GameObject goUnlockButton;
	public GameObject goOpenButton;
	public GameObject goRemainTime;
	public GameObject goWarning;

	private int _slotIndex;
	private DateTime _timeAvailable;
	/// <summary>
	/// The chest as read from the current user when the popup opened. Its unlocking flag decides
	/// which layout ReloadInfo builds and whether UpdatePopup writes anything.
	/// </summary>
	private UserChest _copiedUserChest;

	private UIGachaButtonState _state;
	/// <summary>
	/// The gem price last shown. OnOpenPressed checks the user's gems against it and charges it.
	/// </summary>
	private int _price;

	public static void Open(int nSlotIndex, UIGachaButtonState currentState = UIGachaButtonState.EMPTY)
	{
		if (_popup != null)
		{
			_popup.ReloadInfo(nSlotIndex, currentState);
			_popup.OpenPopup();
		}
	}

	public static void OnUpdate()
	{
		if (_popup != null)
		{
			_popup.UpdatePopup();
		}
	}

	public static Vector3 GetUnlockButtonPos()
	{
		if (_popup != null)
		{
			return _popup.goUnlockButton.transform.position;
		}
		return Vector3.zero;
	}

	public static void Unlock()
	{
		if (_popup != null)
		{
			_popup.OnUnlockPressed();
		}
	}

	private void ReloadInfo(int nSlotIndex, UIGachaButtonState currentState)
	{
		_slotIndex = nSlotIndex;
		_state = currentState;

		// When the slot holds no chest, every widget keeps what the previous opening showed.
		_copiedUserChest = AccountManager.CurrentUser.GetChest(nSlotIndex);
		if (_copiedUserChest != null)
		{
			{
				var asset = CachedResources.Load<Image>(_copiedUserChest.cData.icon);
				if (asset != null)
				{
					iconChest.overrideSprite = asset.sprite;
				}
			}
			{
				var pvpData = PvPData.Get(_copiedUserChest.tierBonus + 100);
				arena.text = pvpData.ArenaTitle;
			}
			title.text = LocalizationData.Get(_copiedUserChest.cData.title);
			gold.text = string.Format("{0}-{1}", _copiedUserChest.cData.gold_min, _copiedUserChest.cData.gold_max);
			creature.text = string.Format("{0}", _copiedUserChest.cData.card_max);

			// There are three layouts. An idle chest with no other unlock running shows the unlock
			// button and its duration. An idle chest while another chest unlocks offers opening
			// for gems. A chest that is already unlocking offers opening, with a countdown.
			if (_copiedUserChest.unlocking == false)
			{
				if (AccountManager.CurrentUser.HasCurrentUnlocking == false)
				{
					var cooltime = _copiedUserChest.cData.cooltime;
					Debug.LogFormat("OEPN with TIME");
					// The duration label uses the largest unit the cooltime exceeds. A cooltime of
					// 7200 shows 2H, while exactly 3600 is not above 3600 and shows 60MIN.
					if (cooltime > 3600)
					{
						unlockTime.text = string.Format("{0}H", cooltime / 3600);
					}
					else if (cooltime > 60)
					{
						unlockTime.text = string.Format("{0}MIN", cooltime / 60);
					}
					else
					{
						unlockTime.text = string.Format("{0}s", cooltime);
					}
					goUnlockButton.SetActive(true);
					goOpenButton.SetActive(false);
					goRemainTime.SetActive(false);
				}
				else
				{
					goUnlockButton.SetActive(false);

					// The price is one gem per started ten minutes of the full cooltime. For
					// example, 3600 seconds is 60 minutes, giving 6 gems, and 3700 seconds is
					// about 61.7 minutes, which rounds up to 7.
					_price = Mathf.CeilToInt((_copiedUserChest.cData.cooltime / 60f) / 10);
					if (_price > AccountManager.CurrentUser.CurrentGem)
					{
						price.color = Color.red;
					}
					else
					{
						price.color = Color.white;
					}
					price.text = string.Format("{0}<sprite name=\"gem\">", _price);

					Debug.LogFormat("OPEN with GEM: Price = {0}", _price);

					goOpenButton.SetActive(true);

					remainTime.text = string.Format("Another unlock is still in progress!");
					remainTime.color = Color.red;
					goRemainTime.SetActive(true);
				}
			}
			else
			{
				Debug.LogFormat("SPEED UP with GEM");
				// The unlock finishes at its start time plus the cooltime. UpdatePopup writes the
				// countdown text from this value.
				_timeAvailable = _copiedUserChest.unlockedTime.AddSeconds(_copiedUserChest.cData.cooltime);

				goUnlockButton.SetActive(false);

				goOpenButton.SetActive(true);

				remainTime.color = Color.white;
				goRemainTime.SetActive(true);
			}
		}
	}

	private void UpdatePopup()
	{
		if (_state != UIGachaButtonState.UNLOCKING)
		{
			return;
		}

		int leftSeconds;
		// The cast truncates toward zero, so with half a second left leftSeconds is 0 and the text
		// already reads OPEN NOW!.
		var diff = _timeAvailable - DateTime.UtcNow;
		leftSeconds = (int)diff.TotalSeconds;

		if (_copiedUserChest.unlocking)
		{
			// With 5400 seconds left the text is 1h 30m; with 150 seconds left it is 2m 30s.
			if (leftSeconds > 3600)
			{
				remainTime.text = string.Format("Unlocking takes:\n{0}h {1:D2}m", (_timeAvailable - DateTime.UtcNow).Hours, (_timeAvailable - DateTime.UtcNow).Minutes);
			}
			else if (leftSeconds > 60)
			{
				remainTime.text = string.Format("Unlocking takes:\n{0}m {1:D2}s", (_timeAvailable - DateTime.UtcNow).Minutes, (_timeAvailable - DateTime.UtcNow).Seconds);
			}
			else if (leftSeconds > 0 && leftSeconds <= 60)
			{
				remainTime.text = string.Format("Unlocking takes:\n{0}s", (int)((_timeAvailable - DateTime.UtcNow).TotalSeconds));
			}
			else
			{
				remainTime.text = "OPEN NOW!";
			}

			if (leftSeconds > 0)
			{
				// The early-open price shrinks as time runs down, at one gem per started ten
				// minutes. For example, 25 minutes left gives ceil(2.5) = 3.
				_price = Mathf.CeilToInt((float)(_timeAvailable - DateTime.UtcNow).TotalMinutes / 10);
				if (_price > AccountManager.CurrentUser.CurrentGem)
				{
					price.color = Color.red;
				}
				else
				{
					price.color = Color.white;
				}

				price.text = string.Format("{0}<sprite name=\"gem\">", _price);
			}
			else
			{
				_price = 0;

				price.text = string.Format("FREE");
			}
		}
	}

	public void OnUnlockPressed()
	{
		// The unlock is requested for the stored slot and the popup closes at once, so the
		// countdown appears only after a new Open.
		AccountManager.CurrentUser.UnlockChest(_slotIndex);
		_state = UIGachaButtonState.UNLOCKING;
		ClosePopup();
	}

	public void OnOpenPressed()
	{
		// With too few gems the press does nothing. The chest is read again from the user rather
		// than taken from the copy. The popup closes, and the gacha view is told to reload, only
		// after the request reports success.
		if (AccountManager.CurrentUser.CurrentGem >= _price)
		{
			var slotChest = AccountManager.CurrentUser.GetChest(_slotIndex);
			AccountManager.CurrentUser.OpenSlotChest(slotChest.cData.name, _slotIndex, _price, (success) =>
			{
				if (success)
				{
					_state = UIGachaButtonState.EMPTY;

					UnityEventManager.TriggerEvent("ReloadGacha");
					ClosePopup();
				}
			});
		}
	}
}
