/*
 * One shop entry whose itemType decides which labels are filled and what a press does. OnEnable
 * calls Reload every time the object is enabled. For chest and gold entries Reload looks up
 * ShopData by shopItemName; for in-app entries it reads the store's localized price from
 * ToyManager. OnPressed opens the info popup for chest or gold, or starts a purchase for in-app.
 * For gold and in-app it also records this item in the static Current.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIShopItem : MonoBehaviour
{
	public static UIShopItem	Current;

	[Header("[ Common ]")]
	public ShopItemType     	itemType;
	public AnimatedButton   	mainButton;
	public Image            	icon;
	public string           	shopItemName;

	[Header("[ ChestShop ]")]
	public TextMeshProUGUI  	tier;
	public TextMeshProUGUI  	chestTitle;
	public TextMeshProUGUI  	price;

	[Header("[ GoldShop ]")]
	public TextMeshProUGUI  	goldTitle;
	public TextMeshProUGUI  	goldAmount;
	public TextMeshProUGUI  	goldPrice;

	[Header("[ Gem Shop ]")]
	public TextMeshProUGUI	 	gemTitle;
	public TextMeshProUGUI  	gemAmount;
	public TextMeshProUGUI  	gemPrice;

	int		_currentTier;

	void OnEnable()
	{
		Reload();
	}

	void Reload()
	{
		ShopData data = ShopData.Get(shopItemName);

		switch (itemType)
		{
		case ShopItemType.CHEST:
			// The tier is read before the null check, so OnPressed has it even when no ShopData is
			// found. A tier of 0 or below is shown as RANK 1 but is passed raw to OpenChest.
			_currentTier = AccountManager.CurrentUser.PvpTier;

			if (data == null)
				return;

			if (_currentTier > 0)
				tier.text = string.Format("RANK {0}", _currentTier);
			else
				tier.text = string.Format("RANK {0}", 1);

			chestTitle.text = LocalizationData.Get(data.title);
			price.text = string.Format("{0}<sprite name=gem>" ,data.sale_price);
			break;

		case ShopItemType.GOLD:
			if (data == null)
				return;

			// For example, 12500 is shown as "12,500"; a quantity of 0 formats to an empty string.
			goldAmount.text = string.Format("{0:#,###}", data.quantity);
			goldPrice.text = string.Format("{0}<sprite name=gem>", data.sale_price);
			break;

		case ShopItemType.INAPP:
            if(ToyManager.Instance.inappProducts.ContainsKey(shopItemName) == true)
            {
			    string localizedPrice = ToyManager.Instance.inappProducts[shopItemName].localizedPrice;
			    // An empty localized price leaves whatever text gemPrice already held.
			    if (localizedPrice != string.Empty)
				    gemPrice.text = localizedPrice;
            }
            break;
		}
	}
	
	public void OnPressed()
	{
		switch (itemType)
		{
		case ShopItemType.CHEST:
			ShopItemInfoPopup.OpenChest(shopItemName, _currentTier);
			break;

		case ShopItemType.GOLD:
			ShopItemInfoPopup.OpenGold(shopItemName);
			Current = this;
			break;

		case ShopItemType.INAPP:
			ToyManager.Instance.Purchase(shopItemName);
			Current = this;
			break;
		}
	}
}
