public class NewPvEPopup : BasePopup<NewPvEPopup>
{
    protected override void OnOpen()
    {
        throw new System.NotImplementedException();
    }
}
