/*
 * Shows one daily quest slot in one of two states: an active view with title, progress bar, reward
 * and claim button, or an empty view with a countdown. SetQuest fills the active view from a
 * UserQuest and stops any running countdown. SetEmpty shows the empty view and runs UpdateTimer
 * once per second until six hours after QuestManager's IssueDate, then fetches daily quests and
 * reloads UIQuests. OnClaimPressed sends a claim for the stored quest's mapId. On success it plays
 * UICollectQuest's animation, clears and saves the quest, shrinks this item to zero scale, then
 * fetches and reloads the quest list.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class UIQuestItem : MonoBehaviour
{
	public int index;

	[Header("[ Active ]")]
	public GameObject goActive;

	public TextMeshProUGUI title;
	public TextMeshProUGUI desc;
	public TextMeshProUGUI status;
	public TextMeshProUGUI amount;
	public Image progress;
	public Image reward;
	public AnimatedButton claimButton;

	[Header("[ Empty ]")]
	public GameObject goEmpty;

	public TextMeshProUGUI remainTime;
	public DateTime nextTime = DateTime.UtcNow;

	UserQuest _dailyQuest;

	/// <summary>
	/// True only when the item is active in the hierarchy, the empty view is hidden, and the bar is
	/// exactly at 0 (not started) or 1 (complete); partial progress gives false.
	/// </summary>
	public Boolean IsNotifyBadge
	{
		get
		{
			if (gameObject.activeInHierarchy == false)
				return false;

			if (goEmpty.activeInHierarchy)
				return false;

			if (progress.fillAmount == 0)
				return true;

			if (progress.fillAmount == 1)
				return true;

			return false;
		}
	}

	public void SetQuest(UserQuest userQuest)
	{
		_dailyQuest = userQuest;

		goActive.SetActive(true);
		goEmpty.SetActive(false);

		title.text = userQuest.Quest.Title;
		desc.text = userQuest.Quest.Desc;

		if (userQuest.complete >= userQuest.Quest.variable) // 목표 달성 (보상 수령 가능)
		{
			progress.fillAmount = 1;
			status.text = "Collect!";
			claimButton.interactable = true;
		}
		else // 목표 미달성
		{
			// For example, complete 3 with variable 5 gives a fill of 0.6 and the status "3/5".
			progress.fillAmount = (float)userQuest.complete / (float)userQuest.Quest.variable;
			status.text = $"{userQuest.complete}/{userQuest.Quest.variable}";
			claimButton.interactable = false;
		}

		if (userQuest.Quest.gold_reward > 0)
		{
			reward.overrideSprite = Resources.Load<Image>("Prefabs/Sprites/UI/gacha_gold").sprite;
			amount.text = $"x{userQuest.Quest.gold_reward}";
		}
		else
		{
			reward.overrideSprite = Resources.Load<Image>("Prefabs/Sprites/UI/gacha_gem").sprite;
			amount.text = $"x{userQuest.Quest.gem_reward}";
		}
		// Stops a countdown left over from an earlier SetEmpty call on this same item.
		CancelInvoke(nameof(UpdateTimer));
	}

	public void SetEmpty(UserQuest userQuest)
	{
		_dailyQuest = userQuest;

		goActive.SetActive(false);
		goEmpty.SetActive(true);

		claimButton.interactable = false;

		nextTime = QuestManager.Instance.IssueDate.AddHours(6);
		InvokeRepeating(nameof(UpdateTimer), 0, 1.0f);
	}
	void UpdateTimer()
	{
		int remainSec;

		// remainSec is truncated toward zero. For example, 3725 seconds left shows "1Hr 02Min" and
		// 125 shows "2Min 05Sec"; at zero or below the timer stops and the quest list is fetched
		// again.
		TimeSpan diff = nextTime - DateTime.UtcNow;
		remainSec = (int)diff.TotalSeconds;

		if (remainSec > 3600)//60분이상 (1~0시간)
		{
			remainTime.text = string.Format("{0}Hr {1:D2}Min", (nextTime - DateTime.UtcNow).Hours, (nextTime - DateTime.UtcNow).Minutes);
		}
		else if (remainSec > 60)//1분~60분 미만일때
		{
			remainTime.text = string.Format("{0}Min {1:D2}Sec", (nextTime - DateTime.UtcNow).Minutes, (nextTime - DateTime.UtcNow).Seconds);
		}
		else if(remainSec > 0 && remainSec <= 60)//0~60초 미만일때
		{
			remainTime.text = string.Format("{0}Sec", (int)((nextTime - DateTime.UtcNow).TotalSeconds));
		}
		else
		{
			CancelInvoke(nameof(UpdateTimer));
			// (5) 일일 퀘스트 조회
			ApiSender.Instance.P_USER_GET_DAILY_QUEST(recv =>
			{
				UIQuests.Instance.Reload();
			});
		}
	}

	public void OnClaimPressed()
	{
		// Disabling the button before the request means a second tap sends no second claim; the
		// button is enabled again only when the server returns an error.
		if (!claimButton.interactable) // 중복 클릭 방지
			return;

		claimButton.interactable = false;

		// 수령할 퀘스트 인덱스 설정
		UICollectQuest.QuestIndex = index;

		// 퀘스트 수령 API
		ApiSender.Instance.P_USER_SET_DAILY_QUEST_CLAIM(_dailyQuest.mapId, recv =>
		{
			int errno = (int)recv["errno"].n;

			if (errno == ReturnCode.OK)
			{
				// 애니메이션 실행            
				UICollectQuest.Instance.Reload(() =>
				{
					_dailyQuest.Clear();
					QuestManager.Instance.Save();

					// 애니메이션 후 ...
					transform.DOScale(Vector3.zero, 0.3f)
					.SetEase(Ease.OutQuad)
					.OnComplete(() =>
					{
						// (5) 일일 퀘스트 조회
						ApiSender.Instance.P_USER_GET_DAILY_QUEST(recv2 =>
						{
							UIQuests.Instance.Reload();
						});
					});
				});
			}
			else
			{
				claimButton.interactable = true;
			}
		});
	}
}
