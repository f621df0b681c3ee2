using UnityEngine;

/// <summary>
/// Horizontal page scroll of the lobby: 0 shop, 1 team, 2 main, 3 quests. "PageScroll" moves it to a
/// page; "PageScrollStart" and "PageScrollEnd" tell the page when the move starts and ends.
/// </summary>
public class PageScrollSnap : MonoBehaviour
{
    public static int StartPage = (int)SCROLL_TYPE.MAIN;

    public int pageCount = 4;
    public float duration = 0.3f;

    private float _position;
    private int _currentPage = -1;
    private int _targetPage = -1;
    private bool _interactable = true;

    public bool Interactable
    {
        get { return _interactable; }
    }

    /// <summary>
    /// 0 at the first page and 1 at the last.
    /// </summary>
    public float HorizontalNormalizedPosition
    {
        get { return _position / (pageCount - 1); }
    }

    void Awake()
    {
        UnityEventManager.StartListeningIntEvent("PageScroll", OnPageScroll);
    }

    void OnDestroy()
    {
        UnityEventManager.StopListeningIntEvent("PageScroll", OnPageScroll);
    }

    void Start()
    {
        // The lobby opens on the page the scene change asked for, without a move.
        _position = Mathf.Clamp(StartPage, 0, pageCount - 1);
        _currentPage = (int)_position;
    }

    private void OnPageScroll(int page)
    {
        if (page < 0 || page >= pageCount || page == _targetPage)
            return;

        _targetPage = page;
        UnityEventManager.TriggerIntEvent("PageScrollStart", page);
    }

    void Update()
    {
        if (_targetPage < 0)
            return;

        _position = Mathf.MoveTowards(_position, _targetPage, Time.deltaTime / duration);
        if (_position == _targetPage)
        {
            _currentPage = _targetPage;
            _targetPage = -1;
            UnityEventManager.TriggerIntEvent("PageScrollEnd", _currentPage);
        }
    }
}
