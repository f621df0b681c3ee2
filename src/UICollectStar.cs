using DG.Tweening;
using UnityEngine;

/// <summary>
/// Stars won in PvE: each cleared stage since the last star chest is a star. AddStars new stars fly
/// to the top star counter; ShowPvEProgress opens the progress popup afterwards.
/// </summary>
public class UICollectStar : SceneSingleton<UICollectStar>
{
    public static int AddStars;
    public static bool ShowPvEProgress;

    public GameObject goStar;

    public static int CurrentStars
    {
        get { return AccountManager.CurrentUser.PvEStageNo - AccountManager.CurrentUser.PvEStageRewardNo; }
    }

    public static void Collect()
    {
        if (_instance == null) return;

        _instance.Reload();
        if (AddStars > 0)
        {
            int stars = AddStars;
            AddStars = 0;
            _instance.goStar.SetActive(true);
            _instance.goStar.transform.DOMove(UITopStar.Instance.tfCollect.position, 0.5f).OnComplete(() =>
            {
                _instance.goStar.SetActive(false);
                UITopStar.Instance.Collect();
                UITopStar.Instance.AddStar(stars);
                OpenProgress();
            });
        }
        else
            OpenProgress();
    }

    static void OpenProgress()
    {
        if (ShowPvEProgress)
        {
            ShowPvEProgress = false;
            PVEProgressPopup.Open();
        }
    }

    /// <summary>
    /// The counter shows the stars already collected; the ones still to fly are added by Collect.
    /// </summary>
    public override void Reload()
    {
        goStar.SetActive(false);
        UITopStar.Instance.ReloadStar(CurrentStars - AddStars);
    }
}
