public class AppReviewPopup : BasePopup<AppReviewPopup>
{
    protected override void OnOpen()
    {
        throw new System.NotImplementedException();
    }
}
