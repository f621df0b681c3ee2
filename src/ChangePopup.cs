public class ChangePopup : BasePopup<ChangePopup>
{
    protected override void OnOpen()
    {
        throw new System.NotImplementedException();
    }
}
