/// <summary>
/// Callback given the ContextMenuResult, returning nothing.
/// </summary>
public delegate void OnContextMenu(ContextMenuResult result);
