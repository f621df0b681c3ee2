/*
 * Offers to cover a gold shortfall with gems, or tells the player they are out of gems. Each Open
 * method fills the texts of the shared _popup before opening it. OnBuyPressed either just closes,
 * when _buyGem is 0, or sends the exchange request and reports the server result through the
 * confirm callback or a warning popup.
 */
using UnityEngine;
using TMPro;

public class CurrencyPopup : BasePopup<CurrencyPopup>
{
	public TextMeshProUGUI title;
	public TextMeshProUGUI desc;
	public TextMeshProUGUI price;

	private int	_demandGold;
	private int _buyGem;

	public static void OpenBuyGold(int demandGold, OnPopupConfirm confirm)
	{
		if (_popup != null)
		{
			_popup.ReloadInfo(demandGold);
			_popup.OpenPopup(null, confirm);
		}
	}

	// 젬이 0인 상황
	// 젬 구매 후 복귀한 상황
	public static void OpenGem()
	{
		if (_popup != null)
		{
			_popup.ReloadInfo();
			_popup.OpenPopup(null, null);
		}
	}

	private void ReloadInfo(int demandGold)
	{
		_demandGold = demandGold;

		int nPriceGem	= _demandGold - AccountManager.CurrentUser.CurrentGold;
		// Gold converts at 20 per gem, rounded up: demanding 150 while holding 100 leaves 50
		// missing, 50 / 20 = 2.5, so 3 gems.
		_buyGem = Mathf.CeilToInt(nPriceGem / 20f);

		desc.text  = "Buy missing gold?";
		price.text = string.Format("{0}<sprite name=gem>", _buyGem);
	}

	private void ReloadInfo()
	{
		// A zero here makes OnBuyPressed close the popup instead of sending an exchange request.
		_buyGem = 0;

		desc.text  = "You're out of gems. Visit the Shop to get some more!";
		price.text = "Go to Shop";
	}

	protected override void OnClose()
	{
		base.OnClose();

		if (_confirmCallback != null)
			_confirmCallback(false);
	}

	public void OnBuyPressed()
	{
		if (_buyGem == 0)
		{
			ClosePopup();
			return;
		}

		ApiSender.Instance.P_USER_EXCHANGE_DIAMOND_TO_GOLD(_demandGold
		, delegate(JSONObject recv) 
		{
			int nErrorNo = (int)recv["errno"].n;
			if (nErrorNo == 0)
			{
				_confirmCallback(true);
			}
			else if (nErrorNo == -2005)
			{
				WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_NOT_ENOUGH_GEM");
			}
			else if (nErrorNo == -1)
			{
				WarningPopup.Open("ERROR_TITLE_CONNECTION", "ERROR_CONNECTION_PURCHASE");
			}
		});

		ClosePopup();
	}
}
