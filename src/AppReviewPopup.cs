/// <summary>
/// Asks the player to rate the game in the store.
/// </summary>
public class AppReviewPopup : BasePopup<AppReviewPopup>
{
    public void OnReviewPressed()
    {
        UnityEngine.Application.OpenURL(StoreManager.STORE_URL);
        ClosePopup();
    }

    public void OnLaterPressed()
    {
        ClosePopup();
    }
}
