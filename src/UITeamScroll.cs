using UnityEngine;
using DG.Tweening;

/// <summary>
/// The team page's vertical scroll: the team section on top, the creature list below it. The
/// arrows point at the list while a creature is picked for a slot.
/// </summary>
public class UITeamScroll : SceneSingleton<UITeamScroll>
{
    public GameObject goArrows;
    public RectTransform rtContent;
    public float creatureSectionY = 800f;

    public void MoveTeamSection()
    {
        DOTween.Kill(rtContent);
        rtContent.DOAnchorPosY(0f, 0.3f);
    }

    public void MoveCreatureSection(bool bAnimate)
    {
        DOTween.Kill(rtContent);
        if (bAnimate)
            rtContent.DOAnchorPosY(creatureSectionY, 0.3f);
        else
            rtContent.anchoredPosition = new Vector2(rtContent.anchoredPosition.x, creatureSectionY);

        goArrows.SetActive(true);
    }
}
