/*
 * Moves the lobby camera each time OnUpdate is called. While the gacha stage is open, it snaps to
 * a fixed pose. Otherwise, while the lobby scroll page is interactable, it slides sideways between
 * leftMostX and rightMostX in step with the scroll position. The offset is measured from the
 * position captured in OnInit, so OnInit must run before OnUpdate.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Move3DCamera : SceneSingleton<Move3DCamera>
{
    [Header("[ Range X ]")]
    public float leftMostX = 0;

    public float rightMostX = 0;

    public Vector3 vTeamPos;
    public Vector3 vMainPos;
    public Vector3 vStorePos;
    public Vector3 vGachaPos;

    private Camera _moveCamera;
    private Vector3 _originPos;

    [Header("[ Move camera ]")]
    [Tooltip("move time of camera")]
    public float duration = 0.3f;

    public Camera MainCamera
    {
        get
        {
            return _moveCamera;
        }
    }

    protected override void OnInit()
    {
        _moveCamera = GetComponent<Camera>();

        _originPos = transform.position;
    }

    void MoveTeam()
    {
    }

    void MoveMain()
    {
    }

    void MoveStore()
    {
    }

    /// <summary>
    /// Indices other than 0, 1 and 2 do nothing.
    /// </summary>
    public void Move(int screenIndex)
    {
        if (screenIndex == 1)
        {
            MoveTeam();
        }
        else if (screenIndex == 2)
        {
            MoveMain();
        }
        else if (screenIndex == 0)
        {
            MoveStore();
        }
    }

    /// <summary>
    /// OnUpdate is not a Unity message name, so it runs only when another component calls it.
    /// </summary>
    public void OnUpdate()
    {
        if (GachaStage.IsOpen)
        {
            transform.position = new Vector3(0, 9.8f, -31.55f);
            // A zero-duration DORotate applies the gacha viewing angle at once instead of easing
            // into it.
            transform.DORotate(new Vector3(16.96f, 0, 0), 0);

            return;
        }

        if (LobbyStage.Instance != null)
        {
            if(LobbyStage.Instance.scrollPage.Interactable)
            {
                float scrollPosition = LobbyStage.Instance.scrollPage.HorizontalNormalizedPosition;
                // Lerps the X offset across the range: with leftMostX -10, rightMostX 10 and
                // scroll 0.25, the offset is -10 + 20 * 0.25 = -5, so the camera sits 5 units left
                // of its origin.
                transform.position = _originPos + Vector3.right * (leftMostX + (rightMostX - leftMostX) * scrollPosition);
                transform.DORotate(new Vector3(20.3122f, 0, 0), 0);
            }   
        }
    }

}
