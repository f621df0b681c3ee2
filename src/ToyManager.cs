using System.Collections.Generic;

/// <summary>
/// Platform account and in-app store: the account serial number and the store's products.
/// </summary>
public class ToyManager : Singleton<ToyManager>
{
    public string AccountSN;

    public Dictionary<string, InappProduct> inappProducts = new Dictionary<string, InappProduct>();

    public void Purchase(string productId)
    {
        throw new System.NotImplementedException();
    }

    public void ShowHelpCenter()
    {
        throw new System.NotImplementedException();
    }
}
