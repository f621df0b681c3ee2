/*
 * Scene singleton that plays the star-to-level animation. After 0.2 s, a star spawned under
 * posStar grows, drifts and flies to LobbyStage.UserLevelPos; it is then destroyed and the exp run
 * starts. bStarActive is true from the start until posStar has slid back to x 0.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class UIGettingExpStars : SceneSingleton<UIGettingExpStars>
{
    public GameObject posStar;
    public bool bStarActive = false;

    [Header("[ Prefab Star ]")]
    public GameObject prefabStarItem;

    public void GetStar()
    {
        StartCoroutine(RunGettingStar());
    }

    IEnumerator RunGettingStar()
    {
        bStarActive = true;         // start disappear star

        yield return new WaitForSeconds (0.2f);

        // If no star is created, the animation is skipped and bStarActive stays true.
        GameObject starItem = Util.AddChild(posStar, prefabStarItem);
        if (starItem != null)
        {
            int baseScale = 1;
            starItem.transform.localScale = Vector3.one * baseScale;
            starItem.transform.DOScale(baseScale * 2, 0.2f).SetEase(Ease.OutBounce)
                .OnComplete(delegate () {
                    // These run together: shrink to 0.4 after 0.3 s, nudge 2 down and 3 left, and
                    // fly to the level position after 0.3 s.
                    starItem.transform.DOScale(baseScale * 0.4f, 0.7f).SetEase(Ease.OutExpo).SetDelay(0.3f);
                    starItem.transform.DOBlendableMoveBy(Vector3.down * 2, 0.3f);
                    starItem.transform.DOBlendableMoveBy(Vector3.left * 3, 0.9f);

                    starItem.transform.DOMove(LobbyStage.UserLevelPos, 0.7f).SetDelay (0.3f).OnComplete(() =>
                    {
                        Destroy(starItem);
                        LobbyStage.Instance.RunExp();

                        posStar.transform.DOMoveX(0, 0.6f).OnComplete(() =>
                        {
                            bStarActive = false;
                        });
                    });
                });
        }
    }
}
