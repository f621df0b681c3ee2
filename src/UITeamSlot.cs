/*
 * A team slot card for one creature: it shows card progress toward the next level, ability icons
 * with lock overlays, and handles taps for selecting, swapping, showing info and equipping. The
 * static Selected holds the slot chosen for a swap across all slots. Tapping a second slot calls
 * SwapInTeams, and tapping the same slot again clears the selection. If a UICreatureItem is
 * already selected, selecting a slot swaps it in directly. Each slot listens to the
 * "SelectCreature" int event from Start until OnDestroy. A non-negative index closes this slot's
 * open button panel, while the -1 sent on slot selection is ignored by these listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class UITeamSlot : MonoBehaviour
{
	public static UITeamSlot	Selected;
	public static UITeamSlot	SelectedEquip;

	[Header("[ Basic ]")]
	public TextMeshProUGUI		title;
	public TextMeshProUGUI		titleSlot;

	public string				creatureName;
	public Image				iconCreature;
	public Image				iconGem;
	public Image				iconBg;
	public TextMeshProUGUI		creatureLevel;

	[Header("[ Abilities ]")]
	public UIPowerupIcon		iconActive;
	/// <summary>
	/// Lock overlay instances created by Reload. Each is null while its ability has not needed a
	/// lock.
	/// </summary>
	GameObject					_objLockActive;
	public UIPowerupIcon		iconPassive;
	GameObject					_objLockPassive;

	public GameObject			_objObstacle;
	public Image				iconObstacle;
	public GameObject			goObsLock;

	[Header("[ Qty & Lv]")]
	public GameObject			goProgressBase;
	public Image				activeProgress;
	public GameObject			goLevelUp_normal;
	public GameObject			goLevelUp;
	public Animator				levelUpAnimator;
	public TextMeshProUGUI		count;

	[Header("[ ATK & DEF ]")]
	public TextMeshProUGUI 		atkCount;
	public TextMeshProUGUI 		defCount;

	[Header("[ UI ]")]
	public GameObject			goButtons;

	[Header("[ For FTUE ]")]
	public GameObject			goNormal;
	public GameObject			goEquip;

	bool bMaxLevel;
	bool _upgradeNow;
	public bool IsUpgradableNow		=> _upgradeNow;

	void Start()
	{
		UnityEventManager.StartListeningIntEvent("SelectCreature", OnCreaturSelected);
	}
	void OnDestroy()
	{
		UnityEventManager.StopListeningIntEvent("SelectCreature", OnCreaturSelected);
	}

	void OnCreaturSelected(int selectedIndex)
	{
		// Only a real creature index closes the panel, so the -1 broadcast from OnPressed leaves
		// it open.
		if (selectedIndex >= 0 && goButtons.activeInHierarchy)
		{
			goButtons.SetActive(false);
		}
	}

	/// <summary>
	/// Shows one of three states. With both flags set it plays Jump and sets _upgradeNow, which is
	/// exposed through IsUpgradableNow. With only isUpgradable it plays Idle. Otherwise it hides
	/// the level-up badge and shows the base bar. Passing upgradeNow without isUpgradable falls
	/// into the last state.
	/// </summary>
	public void SetUpgradable(bool isUpgradable, bool upgradeNow = false)
	{
		_upgradeNow = false;
		if (isUpgradable && upgradeNow)
		{
			goLevelUp.SetActive(true);
			levelUpAnimator.Play("Jump");
			goLevelUp_normal.SetActive(false);
			activeProgress.overrideSprite = Resources.Load<Image>("Prefabs/Sprites/UI/bar_upgrade_active").sprite;
			_upgradeNow = true;
		}
		else if (isUpgradable)
		{
			goLevelUp.SetActive(true);
			levelUpAnimator.Play("Idle");
			goLevelUp_normal.SetActive(false);
			activeProgress.overrideSprite = Resources.Load<Image>("Prefabs/Sprites/UI/bar_upgrade_active").sprite;
		}
		else
		{
			goLevelUp.SetActive(false);
			goLevelUp_normal.SetActive(true);
			activeProgress.overrideSprite = Resources.Load<Image>("Prefabs/Sprites/UI/bar_upgrade_base").sprite;
		}
	}

	public void Reload(UserCreature uCreature)
	{
		// Levels below 13 show count against the card cost; level 13 and above are treated as max.
		// For example, 7 cards against a cost of 10 shows "7/10" with a fill of 0.7 and no
		// upgrade. 12 cards with enough gold gives the Jump state, and the 1.2 ratio is clamped to
		// a full bar by Image.
		if (uCreature.level < 13)
		{
			bMaxLevel = false;

			int nextLevelCostCard = UpgradeData.GetNextCostCard(uCreature.level);
			int nextLevelCostGold = UpgradeData.GetNextCostGold(uCreature.level);
			count.text = string.Format("{0}/{1}", uCreature.count, nextLevelCostCard);

			if (uCreature.count >= nextLevelCostCard)
			{
				// Gold exactly equal to the cost is enough.
				if(AccountManager.CurrentUser.CurrentGold >= nextLevelCostGold)
				{
					SetUpgradable(true, true);           //레밸업버튼 활성화
				}
				else
				{
					SetUpgradable(true, false);           //레밸업버튼 활성화
				}
			}

			else
				SetUpgradable(false, false);         //레밸앱 버튼 비활성화

			activeProgress.fillAmount = (float)uCreature.count / (float)nextLevelCostCard;
		}
		else
		{
			bMaxLevel = true;

			count.text = string.Format("MAX");
			count.text = string.Format("<color=#29F6FFFF>MAX</color>");

			activeProgress.fillAmount = 1;
			SetUpgradable(false, false);
		}

		PowerUpData pData;
		Image bgImage;
		Image symbolImage;

		// The lock overlay is added once when the ability's unlock_level is above the creature
		// level, and destroyed once the creature reaches that level.
		pData = PowerUpData.Get(uCreature.cData.active);
		if(pData != null)
		{
			bgImage = Resources.Load<Image>(pData.iconBg);
			symbolImage = Resources.Load<Image>(pData.iconSymbol);

			iconActive.powerupName = pData.name;
			iconActive.iconBG.overrideSprite = bgImage.sprite;
			iconActive.icon.overrideSprite = symbolImage.sprite;
			if (pData.unlock_level > uCreature.level)
			{
				iconActive.isLocked = true;
				if (_objLockActive == null)
					_objLockActive = Util.AddChild(iconActive.gameObject, Resources.Load<GameObject>("Prefabs/Powerups/icon_locked"));
			}
			else
			{
				iconActive.isLocked = false;
				if (_objLockActive != null)
					Destroy(_objLockActive);
			}
		}

		pData = PowerUpData.Get(uCreature.cData.passive);
		if(pData != null)
		{
			bgImage = Resources.Load<Image>(pData.iconBg);
			symbolImage = Resources.Load<Image>(pData.iconSymbol);

			iconPassive.powerupName = pData.name;
			if(bgImage != null) iconPassive.iconBG.overrideSprite = bgImage.sprite;
			if(symbolImage != null) iconPassive.icon.overrideSprite = symbolImage.sprite;
			if (pData.unlock_level > uCreature.level)
			{
				iconPassive.isLocked = true;
				if (_objLockPassive == null)
					_objLockPassive = Util.AddChild(iconPassive.gameObject, Resources.Load<GameObject>("Prefabs/Powerups/icon_locked"));
			}
			else
			{
				iconPassive.isLocked = false;
				if (_objLockPassive != null)
					Destroy(_objLockPassive);
			}
		}
	}

	public void SetEmpty()
	{
		goNormal.SetActive(false);
		goEquip.SetActive(true);

		title.text = "EMPTY";
	}

	public int ReloadHP(int hp)
	{
		return hp;
	}

	public void OnPressed()
	{
		if (Selected != null) // 팀 슬롯 교환
		{
			Selected.goButtons.SetActive(false);

			if (Selected == this)
			{
				Selected = null;
				return;
			}

			SwapModePopup.SwapInTeams(Selected.creatureName, creatureName);
		}
		else // 팀 슬롯 선택
		{
			Selected = this;

			if (UICreatureItem.Selected != null)
			{
				// 캐릭터 교환
				SwapModePopup.Swap(Selected.creatureName, UICreatureItem.Selected.creatureName);
			}
			else
			{
				// 컨텍스트메뉴 표시 or 닫기
				if (goButtons.activeInHierarchy)
				{
					goButtons.SetActive(false);
				}
				else
				{
					ContextMenuPopup.OpenTeam(goButtons.transform.position, (result) =>
					{
						// Cancel (NONE) and INFO clear Selected, but SWAP keeps it because
						// OnSwapPressed reads Selected.creatureName.
						if (result == ContextMenuResult.NONE)
						{
							Selected = null;
						}
						else if (result == ContextMenuResult.INFO)
						{
							Selected = null;
							OnInfoPressed();
						}
						else if (result == ContextMenuResult.SWAP)
						{
							OnSwapPressed();
						}
					});
				}
			}

			UnityEventManager.TriggerIntEvent("SelectCreature", -1);
		}
	}

	public void OnInfoPressed()
	{
		CreaturePopup.Open(creatureName);
		SwapModePopup.Close();
	}

	/// <summary>
	/// Reads the static Selected, so it must run while a slot is selected, as the SWAP path of the
	/// context menu does.
	/// </summary>
	public void OnSwapPressed()
	{
		if (UICreatureItem.Selected != null)
		{
			// 캐릭터 선택되어 있을 때 -> 캐릭터 교환
			SwapModePopup.Swap(Selected.creatureName, UICreatureItem.Selected.creatureName);
		}
		else
		{
			// 캐릭터 선택되어 있지 않을 때 -> 스크롤로 이동
			SwapModePopup.Open(Selected.creatureName);
		}
	}

	public void OnUpgradePressed()
	{
		CreaturePopup.Open(creatureName);
		SwapModePopup.Close();
	}

	/// <summary>
	/// With a creature picked, it equips that creature, reloads whichever of UIMyTeam, UICreatures
	/// and LobbyStage exist, and closes swap mode. Otherwise it records this slot in SelectedEquip
	/// and scrolls to the creature section so one can be chosen.
	/// </summary>
	public void OnEquipPressed()
	{
		if (UICreatureItem.Selected != null)
		{
			AccountManager.CurrentUser.EquipCreature(UICreatureItem.Selected.creatureName);

			if (UIMyTeam.Instance != null)
			{
				UIMyTeam.Instance.Reload();
			}

			if (UICreatures.Instance != null)
			{
				UICreatures.Instance.Reload();
			}

			if (LobbyStage.Instance != null)
			{
				LobbyStage.Instance.Reload();
			}

			SwapModePopup.Close();
		}
		else
		{
			SelectedEquip = this;
			UITeamScroll.Instance.MoveCreatureSection(true);
		}
	}
}
