public class ChatPopup : BasePopup<ChatPopup>
{
    protected override void OnOpen()
    {
        throw new System.NotImplementedException();
    }
}
