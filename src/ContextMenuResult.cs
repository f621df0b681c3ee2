/// <summary>
/// Three results, with NONE first, so NONE is the default value 0.
/// </summary>
public enum ContextMenuResult
{
    NONE,
    INFO,
    SWAP
}
