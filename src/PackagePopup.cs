/*
 * Shows the in-app package stored in PackageData.Current (its creature art, counts, title and
 * store price) and buys it when the buy button is pressed. OnOpen records the package id in
 * _shopItemName, and OnBuyPressed later passes that same id to ToyManager.Purchase.
 */
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PackagePopup : BasePopup<PackagePopup>
{
	public TextMeshProUGUI creatureCount;
	public TextMeshProUGUI gemCount;
	public TextMeshProUGUI goldCount;
	public TextMeshProUGUI price;
	public TextMeshProUGUI title;

	public Image creature;
	public Image creatureCoin;

	public GameObject promoVisual1;
	public GameObject promoVisual2;

	private string _shopItemName = string.Empty;

	protected override void OnOpen()
	{
		base.OnOpen();

		// With no current package the popup closes at once, before any field or resource is
		// touched.
		if (PackageData.Current == null)
		{
			ClosePopup();
			return;
		}

		_shopItemName = PackageData.Current.package;

		var creatureData = CreatureData.Get(PackageData.Current.creature, 1);

		// Package ids not listed here leave both promo visuals as they were from the previous
		// open.
		switch(_shopItemName)
		{
			case "com.belsalin.sprouts.starter1":
				promoVisual1.SetActive(true);
				promoVisual2.SetActive(false);
				break;

			case "com.belsalin.sprouts.starter2":
				promoVisual1.SetActive(false);
				promoVisual2.SetActive(true);
				break;
		}

		var goCreature = Resources.Load<GameObject>(creatureData.model2d);
		// The prefab is only loaded, not instantiated; just its Image sprite is borrowed.
		creature.overrideSprite = goCreature.GetComponent<Image>().sprite;

		var coin = Resources.Load<SpriteRenderer>(creatureData.icon);
		creatureCoin.sprite = coin.sprite;

		title.text = PackageData.Current.Title;
		creatureCount.text = string.Format("x{0}", PackageData.Current.creature_count);
		gemCount.text = string.Format("{0}", PackageData.Current.gem_count);
		// The custom format groups thousands, so 12500 shows as "12,500", while 0 shows as an
		// empty string.
		goldCount.text = string.Format("{0:#,###}", PackageData.Current.gold_count);

		if(ToyManager.Instance.inappProducts.ContainsKey(_shopItemName))
		{
			string localizedPrice = ToyManager.Instance.inappProducts[_shopItemName].localizedPrice;

			// An empty localized price leaves whatever price text the popup already had.
			if (localizedPrice != string.Empty)
				price.text = ToyManager.Instance.inappProducts[_shopItemName].localizedPrice;
		}
	}

	public void OnBuyPressed()
	{
		// If OnOpen closed early, this is still the id from the last open, or empty on the first.
		ToyManager.Instance.Purchase(_shopItemName);
	}
}
