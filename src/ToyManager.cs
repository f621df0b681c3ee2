using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Platform account and in-app store: the account serial number and the store's products.
/// </summary>
public class ToyManager : Singleton<ToyManager>
{
    public string AccountSN;

    public Dictionary<string, InappProduct> inappProducts = new Dictionary<string, InappProduct>();

    /// <summary>
    /// The in-app products the game sells: the shop's gem pack and the two starter packs.
    /// </summary>
    static readonly string[] ProductIds = { "com.sprouts.game.gems1", "com.sprouts.game.starter1", "com.sprouts.game.starter2" };

    protected override void OnInit()
    {
        AccountSN = NPA.NPAccount.Instance.GuestId;

        foreach (Store.StoreProduct p in Store.Billing.QueryProducts(ProductIds))
        {
            InappProduct product = new InappProduct();
            product.productId = p.productId;
            product.priceAmount = p.priceMicros;
            product.localizedDescription = p.description;
            product.localizedPrice = p.price;
            product.localizedTitle = p.title;
            product.priceCurrencyCode = p.currencyCode;
            product.valid = 1;
            inappProducts[p.productId] = product;
        }
        _initialized = true;
    }

    /// <summary>
    /// Buys through the store; only a paid purchase's receipt goes to the server, which grants it.
    /// </summary>
    public void Purchase(string productId)
    {
        Store.Billing.Purchase(productId, (result) =>
        {
            if (result.paid)
                ApiSender.Instance.P_SHOP_BUY_ITEM("GOOGLE", result.receipt, productId);
        });
    }

    public void ShowHelpCenter()
    {
        Application.OpenURL(string.Format("{0}/help?npsn={1}", AuthConfig.API_SRV_URL, AccountSN));
    }
}
