public class AccountPopup : BasePopup<AccountPopup>
{
    protected override void OnOpen()
    {
        throw new System.NotImplementedException();
    }
}
