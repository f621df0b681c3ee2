public class PVEProgressPopup : BasePopup<PVEProgressPopup>
{
    protected override void OnOpen()
    {
        throw new System.NotImplementedException();
    }
}
