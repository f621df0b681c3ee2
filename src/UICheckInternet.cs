using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Shows a pulsing icon while the connection is down; repeated calls with the same state change
/// nothing.
/// </summary>
public class UICheckInternet : SceneSingleton<UICheckInternet>
{
    public Image icon;

    private object _tween;

    protected override void OnInit()
    {
        if (CheckInternet.InternetAvailable == true)
        {
            this.OnCheckInternet(false);
        }
        else
        {
            this.OnCheckInternet(true);
        }
    }

    public void OnCheckInternet(bool failed)
    {
        if (failed == true)
        {
            // A null tween means no pulse is running, so repeated failures never stack loops.
            if (this._tween == null)
            {
                this.icon.enabled = true;
                // Resets alpha to opaque first, so each pulse starts visible even after an earlier
                // fade.
                this.icon.DOFade(1f, 0);
                this._tween = this.icon.DOFade(0, 1f)
                    .SetLoops(-1, LoopType.Yoyo);
            }
        }
        else
        {
            if (this._tween != null)
            {
                // The yoyo loop is infinite and must be killed explicitly, by its target: DOTween
                // kills by target or id, not by the tween object.
                DOTween.Kill(this.icon);
                this._tween = null;
            }
            this.icon.enabled = false;
        }
    }
}
