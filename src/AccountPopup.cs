/// <summary>
/// Covers the screen while the battle server signs the account in; AccountManager closes it when
/// the sign-in succeeds.
/// </summary>
public class AccountPopup : BasePopup<AccountPopup>
{
}
