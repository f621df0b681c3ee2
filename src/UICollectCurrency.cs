/*
 * Plays the currency pickup animation for gold or gems bought from the current shop item. AddGold
 * and AddGem first set the top counter back by the bought amount. They then split the amount over
 * the pooled collectItems, scale each in near the shop item and start one fly coroutine per item
 * toward the counter icon. The pending amount sits in a field shared by those coroutines. The
 * first to land adds all of it to the counter and zeroes it, so later arrivals only call Collect.
 * Nothing happens when UIShopItem.Current is null.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityRandom = UnityEngine.Random;

public class UICollectCurrency : SceneSingleton<UICollectCurrency>
{
    public const int COLLECT_GEM_UNIT = 100;
    public const int COLLECT_GOLD_UNIT = 500;

    [Header("[ Collect ]")]
    public UICollectItem[] collectItems;

    int _AddGolds = 0;
    int _AddGems = 0;

    public void AddGold(int addGold)
    {
        if (UIShopItem.Current != null)
        {
            // Shows CurrentGold minus addGold, so the counter can climb back by addGold when the
            // first coin lands.
            UITopGold.Instance.ReloadGold(AccountManager.CurrentUser.CurrentGold - addGold);

            // The shared field is overwritten, so a second AddGold before any coin lands replaces
            // the pending amount.
            _AddGolds = addGold;

            int remaining = _AddGolds;

            // Splits into 500-gold chunks, e.g. 1200 with five items gives 500, 500, 200 and stops
            // at the third. Once remaining reaches 0, the remaining items stay unused.
            for (int i = 0; i < collectItems.Length; i++)
            {
                if (remaining <= 0)
                {
                    break;
                }

                // The last item takes all that is left when more than one chunk remains, e.g. 2000
                // over three items gives 500, 500, 1000.
                if( i == collectItems.Length-1 && remaining > COLLECT_GOLD_UNIT) // 예외처리
                {
                    collectItems[i].addcount = remaining;
                }
                else
                {
                    remaining -= COLLECT_GOLD_UNIT;

                    if (remaining < 0)
                    {
                        collectItems[i].addcount = COLLECT_GOLD_UNIT + remaining;
                    }
                    else
                    {
                        collectItems[i].addcount = COLLECT_GOLD_UNIT;
                    }
                }

                collectItems[i].SetGold();
                collectItems[i].transform.position = UIShopItem.Current.transform.position;
                // The integer overload of Random.Range excludes its maximum, so each offset is 0
                // to 99 on both axes. The gem unit is used here as the scatter size for gold too.
                collectItems[i].transform.localPosition += Vector3.right * UnityRandom.Range(0, COLLECT_GEM_UNIT) + Vector3.up * UnityRandom.Range(0, COLLECT_GEM_UNIT);
                collectItems[i].transform.localScale = Vector3.zero;
                collectItems[i].gameObject.SetActive(true);
                // Each icon grows from zero to 1.5 over 0.3 s, after a random delay of 0.02 to
                // 0.18 s.
                collectItems[i].transform.DOScale(Vector3.one * 1.5f, 0.3f).SetDelay(0.02f * UnityRandom.Range(1, 10));

                StartCoroutine(RunCollectGold(collectItems[i].gameObject, UITopGold.Instance.tfIcon));
            }
        }
    }

    private IEnumerator RunCollectGold(GameObject flyingObj, Transform target)
    {
        // Staggers departures by a random 0.04 to 0.36 s so the icons do not fly in lockstep.
        yield return new WaitForSeconds(0.04f * UnityRandom.Range(1, 10));

        // Each axis gets a curve from the start point at 0 to the target at 0.4.
        Keyframe[] keyX = new Keyframe[2];
        keyX[0] = new Keyframe(0, flyingObj.transform.position.x);
        keyX[1] = new Keyframe(0.4f, target.position.x);
        AnimationCurve curveX = new AnimationCurve(keyX);
        Keyframe[] keyY = new Keyframe[2];
        keyY[0] = new Keyframe(0, flyingObj.transform.position.y);
        keyY[1] = new Keyframe(0.4f, target.position.y);
        AnimationCurve curveY = new AnimationCurve(keyY);
        Keyframe[] keyZ = new Keyframe[2];
        keyZ[0] = new Keyframe(0, flyingObj.transform.position.z);
        keyZ[1] = new Keyframe(0.4f, target.position.z);
        AnimationCurve curveZ = new AnimationCurve(keyZ);

        // The extra key at 0.2 bends the path: up to 2 units sideways and up to 1 unit down,
        // giving an arc.
        curveX.AddKey(0.2f, flyingObj.transform.position.x + UnityRandom.Range(-2f, 2f));
        curveY.AddKey(0.2f, flyingObj.transform.position.y + UnityRandom.Range(-1f, 0f));
        curveZ.AddKey(0.2f, flyingObj.transform.position.z);
        
        // Elapsed time is halved, so reaching 0.4 takes 0.8 s; after 0.5 s the curve is sampled at
        // 0.25.
        float startTime = Time.time;
        float speed = 2.0f;
        float distCovered = 0;
        while (distCovered < 0.4f)
        {
            distCovered = (Time.time - startTime) / speed;

            flyingObj.transform.position = new Vector3(curveX.Evaluate(distCovered),
                                                       curveY.Evaluate(distCovered),
                                                       curveZ.Evaluate(distCovered));
            yield return new WaitForFixedUpdate();
        }

        flyingObj.SetActive(false);
        UITopGold.Instance.Collect();

        // Only the first landing coroutine sees a positive amount; it adds the whole purchase at
        // once.
        if (_AddGolds > 0)
        {
            UITopGold.Instance.AddGold(_AddGolds);
            _AddGolds = 0;
        }
    }

    public void AddGem(int addGem)
    {
        if (UIShopItem.Current != null)
        {
            // Mirrors the gold path, setting the gem counter back by addGem before the icons fly.
            UITopGem.Instance.ReloadGem(AccountManager.CurrentUser.CurrentGem - addGem);
            _AddGems = addGem;

            int remaining = _AddGems;

            // Uses 100-gem chunks, e.g. 250 gives 100, 100, 50; the last item absorbs any excess.
            for (int i = 0; i < collectItems.Length; i++)
            {
                if (remaining <= 0)
                {
                    break;
                }

                if (i == collectItems.Length - 1 && remaining > COLLECT_GEM_UNIT) // 예외처리
                {
                    collectItems[i].addcount = remaining;
                }
                else
                {
                    remaining -= COLLECT_GEM_UNIT;

                    if (remaining < 0)
                    {
                        collectItems[i].addcount = COLLECT_GEM_UNIT + remaining;
                    }
                    else
                    {
                        collectItems[i].addcount = COLLECT_GEM_UNIT;
                    }
                }

                collectItems[i].SetGem();
                collectItems[i].transform.position = UIShopItem.Current.transform.position;
                collectItems[i].transform.localPosition += Vector3.right * UnityRandom.Range(0, COLLECT_GEM_UNIT) + Vector3.up * UnityRandom.Range(0, COLLECT_GEM_UNIT);
                collectItems[i].transform.localScale = Vector3.zero;
                collectItems[i].gameObject.SetActive(true);
                collectItems[i].transform.DOScale(Vector3.one * 1.5f, 0.3f).SetDelay(0.02f * UnityRandom.Range(1, 10));

                StartCoroutine(RunCollectGem(collectItems[i].gameObject, UITopGem.Instance.tfIcon));
            }
        }
    }
    
    /// <summary>
    /// Same arc and timing as RunCollectGold, but it lands on the gem counter.
    /// </summary>
    private IEnumerator RunCollectGem(GameObject flyingObj, Transform target)
    {
        yield return new WaitForSeconds(0.04f * UnityRandom.Range(1, 10));

        Keyframe[] keyX = new Keyframe[2];
        keyX[0] = new Keyframe(0, flyingObj.transform.position.x);
        keyX[1] = new Keyframe(0.4f, target.position.x);
        AnimationCurve curveX = new AnimationCurve(keyX);
        Keyframe[] keyY = new Keyframe[2];
        keyY[0] = new Keyframe(0, flyingObj.transform.position.y);
        keyY[1] = new Keyframe(0.4f, target.position.y);
        AnimationCurve curveY = new AnimationCurve(keyY);
        Keyframe[] keyZ = new Keyframe[2];
        keyZ[0] = new Keyframe(0, flyingObj.transform.position.z);
        keyZ[1] = new Keyframe(0.4f, target.position.z);
        AnimationCurve curveZ = new AnimationCurve(keyZ);

        curveX.AddKey(0.2f, flyingObj.transform.position.x + UnityRandom.Range(-2f, 2f));
        curveY.AddKey(0.2f, flyingObj.transform.position.y + UnityRandom.Range(-1f, 0f));
        curveZ.AddKey(0.2f, flyingObj.transform.position.z);

        float startTime = Time.time;
        float speed = 2.0f;
        float distCovered = 0;
        while (distCovered < 0.4f)
        {
            distCovered = (Time.time - startTime) / speed;

            flyingObj.transform.position = new Vector3(curveX.Evaluate(distCovered),
                                                       curveY.Evaluate(distCovered),
                                                       curveZ.Evaluate(distCovered));
            yield return new WaitForFixedUpdate();
        }

        flyingObj.SetActive(false);
        UITopGem.Instance.Collect();

		if(_AddGems > 0)
		{
            UITopGem.Instance.AddGem(_AddGems);
			_AddGems = 0;
		}
    }
}
