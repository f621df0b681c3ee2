using DG.Tweening;
using UnityEngine;

/// <summary>
/// The shop page's list: moves its content so the gold or gem section comes to the top.
/// </summary>
public class UIShopScroll : SceneSingleton<UIShopScroll>
{
    public RectTransform content;
    public RectTransform goldSection;
    public RectTransform gemSection;

    public void ScrollGold()
    {
        ScrollTo(goldSection);
    }

    public void ScrollGem()
    {
        ScrollTo(gemSection);
    }

    void ScrollTo(RectTransform section)
    {
        DOTween.Kill(content);
        content.DOAnchorPosY(-section.anchoredPosition.y, 0.3f);
    }
}
