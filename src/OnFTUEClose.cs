/// <summary>
/// Callback given one bool, named success, returning nothing.
/// </summary>
public delegate void OnFTUEClose(bool success);
