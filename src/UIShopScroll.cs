public class UIShopScroll : SceneSingleton<UIShopScroll>
{
    public void ScrollGold()
    {
        throw new System.NotImplementedException();
    }

    public void ScrollGem()
    {
        throw new System.NotImplementedException();
    }
}
