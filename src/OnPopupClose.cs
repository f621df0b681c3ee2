/// <summary>
/// Callback with no arguments and no result.
/// </summary>
public delegate void OnPopupClose();
