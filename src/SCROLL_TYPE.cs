/// <summary>
/// Lobby pages in scroll order; the value is the page index sent with "PageScroll".
/// </summary>
public enum SCROLL_TYPE
{
    SHOP = 0,
    MAIN_TEAM = 1,
    MAIN = 2,
    QUESTS = 3
}
