/*
 * Shows the player's lives with a refill offer, the time until the next heart, or a message that
 * the hearts are full. OnOpen sizes the panel, shows the duel button by stage progress and reads
 * the gem price from shop data. OnUpdate, called from outside, refreshes the buttons and the
 * countdown. The buttons buy a refill, scroll to the gem shop, or open the next PvE stage.
 */
using UnityEngine;
using TMPro;

public class LifeRefillPopup : BasePopup<LifeRefillPopup>
{
	public GameObject		goBuy;
	public GameObject		goComplete;
	public GameObject		goBuyButton;
	public GameObject		goShopButton;
	public GameObject		goDuelButton;

	public TextMeshProUGUI	lifeStatus;
	public TextMeshProUGUI	buyText;
	public TextMeshProUGUI	shopText;

	/// <summary>
	/// Fallback price of 50 gems, used when shop data has no item_life_refill entry.
	/// </summary>
	private int				_salePrice = 50;

	public static void OnUpdate()
	{
		// No null check here: calling this before a popup instance exists would throw.
		_popup.UpdatePopup();
	}

	protected override void OnOpen()
	{
		base.OnOpen();

		// 스테이지 상황에 따른 추가 말풍선 오픈
		RectTransform oRect = goPopup.GetComponent<RectTransform>();

		Debug.Log("CURRENT PVE STAGE = " + AccountManager.CurrentUser.PvEStageNo);

		// Below stage 20 the panel is 1170 tall with no duel button; from stage 20 on it grows to
		// 1400 and shows the duel button.
		if (AccountManager.CurrentUser.PvEStageNo < 20)
		{
			oRect.sizeDelta = new Vector2(oRect.sizeDelta.x, 1170);
			goDuelButton.SetActive(false);
		}
		else
		{
			oRect.sizeDelta = new Vector2(oRect.sizeDelta.x, 1400);
			goDuelButton.SetActive(true);
		}



		// 상점 가격 변경
		ShopData shopData = ShopData.Get("item_life_refill");
		if (shopData != null)
		{
			buyText.text	= string.Format("{0}<sprite name=gem>", shopData.sale_price);
			shopText.text	= string.Format("{0}<sprite name=gem>", shopData.sale_price);

			_salePrice = shopData.sale_price;
		}
	}

	private void UpdatePopup()
	{
		if (AccountManager.CurrentUser.Heart == UserDef.MAX_HEART)
		{
			goComplete.SetActive(true);
			goBuy.SetActive(false);
		}
		else
		{
			goComplete.SetActive(false);
			goBuy.SetActive(true);

			// 젬량이 충분한 경우 버튼 선택
			if (AccountManager.CurrentUser.CurrentGem >= _salePrice)
			{
				goBuyButton.SetActive(true);
				goShopButton.SetActive(false);
			}
			// 젬량이 부족한 경우 버튼 선택
			else
			{
				goBuyButton.SetActive(false);
				goShopButton.SetActive(true);
			}

			// 활동 시간 갱신
			int restSeconds		= (int)(UserDef.HEART_RECOVERY_TIME - System.DateTime.UtcNow.Subtract(AccountManager.CurrentUser.LastHeartChargeTime).TotalSeconds);
			lifeStatus.text = string.Format("{0}m {1:D2}s", restSeconds / 60, restSeconds % 60); 
		}
	}

	#region [ Callback ]
	public void OnBuyPressed()
	{
		ApiSender.Instance.P_USER_BUY_ITEM("item_fill_max_heart", delegate(JSONObject recv) 
	    {
			int nErrorNo = (int)recv["errno"].n;
			if (nErrorNo == 0)
			{
			}
			else if (nErrorNo == -3001)
			{
				WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_SHOP_NOT_FOR_SALE");
			}
			else if (nErrorNo == -3002)
			{
				WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_SHOP_OUT_OF_STOCK");
			}
			else if (nErrorNo == -3003)
			{
				WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_NOT_ENOUGH_GEM");
			}
			else if (nErrorNo == -3004)
			{
				WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_SHOP_INVALID_ITEM_TYPE");
			}
			else if (nErrorNo == -1)
			{
				WarningPopup.Open("ERROR_TITLE_CONNECTION", "ERROR_CONNECTION_CHEST");
			}
		});
	}

	public void OnGoShopPressed()
	{
		UnityEventManager.TriggerIntEvent("PageScroll", (int)SCROLL_TYPE.SHOP);
		UIShopScroll.Instance.ScrollGem();
		ClosePopup();
	}

	public void OnPlayPressed()
	{
		// The next stage is the one after the current stage number; the popup closes even when no
		// such stage exists.
		PvEData stage = PvEData.GetStage(AccountManager.CurrentUser.PvEStageNo + 1);
		if (stage != null)
		{
			SelectPvEPopup.Open(stage, false);
		}

		ClosePopup();
	}
	#endregion
}
