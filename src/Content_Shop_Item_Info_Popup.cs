/*
 * Shows one shop item's details in a popup and sends its purchase to the server. The static
 * openers fill the shared popup instance and then show it, and do nothing when no instance exists.
 * The chest and gold variants swap which info panel is visible and record the item kind in
 * _itemType. OnBuyPressed reads _itemType and _shopData from the last reload to pick the server
 * call. It maps the returned error code to a warning and closes the popup after every reply.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using OK;

/// <summary>
/// Selects the purchase call in OnBuyPressed: CHEST goes to the gacha call and any other value goes
/// to the plain item purchase. The shown code never sets INAPP.
/// </summary>
public enum ShopItemType
{
    CHEST = 0,
    GOLD,
    INAPP,
}

public class ShopItemInfoPopup : BasePopup<ShopItemInfoPopup> {

    [Header("[ Chest Info ]")]
    public Image iconChest;
    public TextMeshProUGUI tier;
    public TextMeshProUGUI title;
    public TextMeshProUGUI gold;
    public TextMeshProUGUI creature;
    public TextMeshProUGUI price;
    public GameObject goChest;

    [Header("[ Gold Info ]")]
    public TextMeshProUGUI goldOnly;
    public GameObject goGold;

    public AnimatedButton buyButton;

    /// <summary>
    /// Both are set by the most recent reload, so a purchase always matches the item currently on
    /// screen.
    /// </summary>
    ShopItemType _itemType;

    ShopData _shopData;

    static public void OpenChest(string shopItemName, int currentTier)
    {
        // The reload runs before OpenPopup, so the popup appears with the new item's text already
        // in place.
        if (_popup != null) {
            _popup.ReloadInfo(shopItemName, currentTier);
            _popup.OpenPopup();
        }
    }

    static public void OpenGold(string shopItemName)
    {
        if (_popup != null) {
            _popup.ReloadInfoGold(shopItemName);
            _popup.OpenPopup();
        }
    }

    void ReloadInfo(string shopItemName, int currentTier)
    {
        _itemType = ShopItemType.CHEST;

        _shopData = ShopData.Get(shopItemName);
        // An unknown item turns the buy button off, since there is nothing to buy.
        if (_shopData == null) { buyButton.interactable = false; return; }

        // If the icon cannot be loaded, iconChest keeps whatever sprite an earlier opening left
        // there.
        Image imgItem = CachedResources.Load<Image>(_shopData.icon);
        if(imgItem != null)
        {
            iconChest.sprite = imgItem.sprite;
        }

        goChest.SetActive(true);
        goGold.SetActive(false);

        tier.gameObject.SetActive(true);

        // When no chest data matches this name and tier, the tier, title, gold and creature texts
        // keep their values from the previous opening.
        ChestData cData = ChestData.Get(_shopData.name, currentTier);
        if(cData != null)
        {
            // A tierbonus of zero or less is shown as rank 1. For example, tierbonus 0 gives "RANK
            // 1" and tierbonus 3 gives "RANK 3".
            if(cData.tierbonus > 0)
            {
                tier.text = string.Format("RANK {0}", cData.tierbonus);
            }
            else
            {
                tier.text = string.Format("RANK {0}", 1);
            }
            title.text = LocalizationData.Get(cData.title);
            gold.text = string.Format("{0}", cData.gold_max);
            creature.text = string.Format("{0}", cData.card_max);
        }

        // The price is followed by a TextMeshPro inline sprite tag named gem.
        price.text = string.Format("{0}<sprite name=gem>", _shopData.sale_price);

        // The button is re-enabled here because OnBuyPressed disables it and nothing else turns it
        // back on.
        buyButton.interactable = true;
    }

    void ReloadInfoGold(string shopItemName)
    {
        _itemType = ShopItemType.GOLD;

        _shopData = ShopData.Get(shopItemName);
        if (_shopData == null) { buyButton.interactable = false; return; }

        Image imgItem = CachedResources.Load<Image>(_shopData.icon);
        if (imgItem != null) {
            iconChest.sprite = imgItem.sprite;
        }

        goChest.SetActive(false);
        goGold.SetActive(true);

        // The gold view hides the tier row and reads its title from the shop data rather than from
        // chest data.
        tier.gameObject.SetActive(false);
        title.text = LocalizationData.Get(_shopData.title);
        // The "#,###" format groups thousands, so 12500 becomes "12,500" with the culture's
        // separator. A quantity of 0 renders as an empty string, because the format has no zero
        // placeholder.
        goldOnly.text = string.Format("{0:#,###}", _shopData.quantity);

        price.text = string.Format("{0}<sprite name=gem>", _shopData.sale_price);

        buyButton.interactable = true;
    }

    public void OnBuyPressed()
    {
        // Disabling the button first stops repeated taps from sending a second request while the
        // reply is pending.
        buyButton.interactable = false;

        if (_itemType == ShopItemType.CHEST)
        {
            // On errno 0 the gacha stage opens for this chest and the open-gacha quest is
            // completed. Each listed error code shows its matching warning, and a code not listed
            // shows nothing.
            ApiSender.Instance.P_USER_GACHA_OPEN_SHOP(_shopData.name, recv => {
                int errno = (int)recv["errno"].n;
                if(errno == 0)
                {
                    GachaStage.Show(_shopData.name);
                    QuestManager.Instance.Complete(QuestDef.QUEST_OPEN_GACHA);// Gacha Open
                }
                else if(errno == -2013)
                {
                    WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_INVALID_CHEST");
                }
                else if (errno == -3001)
                {
                    WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_SHOP_NOT_FOR_SALE");
                }
                else if (errno == -3002)
                {
                    WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_SHOP_OUT_OF_STOCK");
                }
                else if (errno == -3003)
                {
                    WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_NOT_ENOUGH_GEM");
                }
                else if (errno == -1)
                {
                    WarningPopup.Open("ERROR_TITLE_CONNECTION", "ERROR_CONNECTION_CHEST");
                }

                // The popup closes after every reply, whether it succeeded or failed.
                ClosePopup();
            });
        }
        else
        {
            ApiSender.Instance.P_USER_BUY_ITEM(_shopData.name, recv => {
                int errno = (int)recv["errno"].n;
                if (errno == 0)
                {
                    // On success this branch only logs; the popup still closes below.
                    Debug.Log("Buy Item Success");
                }
                else if (errno == -3001)
                {
                    WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_SHOP_NOT_FOR_SALE");
                }
                else if (errno == -3002)
                {
                    WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_SHOP_OUT_OF_STOCK");
                }
                else if (errno == -3003)
                {
                    WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_NOT_ENOUGH_GEM");
                }
                else if (errno == -3004)
                {
                    WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_SHOP_INVALID_ITEM_TYPE");
                }
                else if (errno == -1)
                {
                    WarningPopup.Open("ERROR_TITLE_CONNECTION", "ERROR_CONNECTION_CHEST");
                }

                ClosePopup();
            });
        }
    }
}
