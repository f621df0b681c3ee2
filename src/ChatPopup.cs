using UnityEngine;

/// <summary>
/// The in-match chat panel opened by UIController's chat button; it has no behaviour of its own
/// beyond BasePopup.
/// </summary>
public class ChatPopup : BasePopup<ChatPopup>
{
}
