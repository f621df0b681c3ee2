using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Tracks the open popups of the scene: HASPOPUP is the count and OPENPOPUP the stack, whose top
/// gets the back key.
/// </summary>
public class BasePopup : MonoBehaviour
{
    public static int HASPOPUP = 0;
    public static Stack<BasePopup> OPENPOPUP = new Stack<BasePopup>();

    protected static void Push(BasePopup popup)
    {
        if (!OPENPOPUP.Contains(popup))
            OPENPOPUP.Push(popup);
        HASPOPUP = OPENPOPUP.Count;
    }

    protected static void Pop(BasePopup popup)
    {
        if (OPENPOPUP.Count > 0 && OPENPOPUP.Peek() == popup)
            OPENPOPUP.Pop();
        else
            OPENPOPUP = new Stack<BasePopup>(OPENPOPUP.Where(p => p != popup).Reverse());
        HASPOPUP = OPENPOPUP.Count;
    }
}

/// <summary>
/// A popup is a scene object whose component stays active; goPopup is its visible part, shown on
/// open and hidden on close. Each closed type keeps its scene instance in _popup.
/// </summary>
public class BasePopup<T> : BasePopup where T : BasePopup<T>
{
    protected static T _popup;

    public GameObject goPopup;
    public GameObject goPopupBG;

    protected OnPopupConfirm _confirmCallback;
    private OnPopupClose _closeCallback;

    public static bool IsOpen
    {
        get { return _popup != null && _popup.goPopup.activeSelf; }
    }

    public static void Open()
    {
        if (_popup != null)
            _popup.OpenPopup();
    }

    public static void Close()
    {
        if (_popup != null)
            _popup.ClosePopup();
    }

    protected virtual void Awake()
    {
        _popup = (T)this;
        goPopup.SetActive(false);
        if (goPopupBG != null)
            goPopupBG.SetActive(false);
        Init();
    }

    protected virtual void Init()
    {
    }

    /// <summary>
    /// Opening an open popup only replaces its callbacks and runs OnOpen again.
    /// </summary>
    protected virtual void OpenPopup(OnPopupClose close = null, OnPopupConfirm confirm = null)
    {
        _closeCallback = close;
        _confirmCallback = confirm;

        if (goPopupBG != null)
            goPopupBG.SetActive(true);
        goPopup.SetActive(true);
        Push(this);

        OnOpen();
    }

    /// <summary>
    /// OnClose runs while the confirm callback is still set; the close callback runs last, once.
    /// </summary>
    protected virtual void ClosePopup()
    {
        if (goPopup.activeSelf == false)
            return;

        goPopup.SetActive(false);
        if (goPopupBG != null)
            goPopupBG.SetActive(false);
        Pop(this);

        OnClose();

        OnPopupClose close = _closeCallback;
        _closeCallback = null;
        if (close != null)
            close();
    }

    protected virtual void OnOpen()
    {
    }

    protected virtual void OnClose()
    {
    }

    protected virtual void OnBackPressed()
    {
        ClosePopup();
    }

    /// <summary>
    /// Bound to the close button and the background.
    /// </summary>
    public void OnClosePressed()
    {
        ClosePopup();
    }

    public void SetFront()
    {
        transform.SetAsLastSibling();
    }
}
