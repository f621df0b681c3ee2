/// <summary>
/// Callback given one bool, named confirm, returning nothing.
/// </summary>
public delegate void OnPopupConfirm(bool confirm);
