/*
 * Runs one step of a guided first-time tutorial, in the lobby or on the puzzle board, and hands
 * off to the next step. Open saves the step number, may schedule an automatic Close and runs step
 * setup in OnOpen. It then either accepts input at once or hides the chat and finger until
 * OnOpenChat shows them and points the finger at a target. Close runs the step's actions in
 * OnClose, hides the object, then opens nextStep with the same callback or, on the last step,
 * calls that callback with true. The branch taken in each case depends on group,
 * FTUEPopup.CURRENTPART and stepNo together.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FTUEStep : MonoBehaviour
{
	/// <summary>
	/// Chooses the branch family in OnOpen, OnClose and SetActionPosition. Lobby, Gacha, Upgrade
	/// and Arena are matched by name, and any other value falls through to the puzzle-board
	/// branches.
	/// </summary>
	public FTUEStepGroup group;
	/// <summary>
	/// When set, Close opens this step and passes on the stored callback, so only the last step of
	/// a chain ever calls it.
	/// </summary>
	public FTUEStep nextStep;

	/// <summary>
	/// Sent as the funnel_step value of the event that Open reports each time the step opens.
	/// </summary>
	public string funnelString;

	public GameObject goMask;
	public GameObject goChat;

	[Header("[ Open Chat ]")]
	public float delayChat;
	/// <summary>
	/// Open replaces this with the TextEffect found under goChat, but only when delayChat is
	/// positive and goChat is set. Otherwise whatever reference is already assigned stays in use.
	/// </summary>
	public TextEffect teletype;

	/// <summary>
	/// When positive, the number of seconds after Open at which Close is invoked automatically.
	/// Zero or less means the step waits for a tap or for a popup to close it.
	/// </summary>
	[Header("[ Auto Skip ]")]
	public float duration;

	/// <summary>
	/// The pointer shown to the player. SetActionPosition moves it onto a world position taken from
	/// another UI object, and every branch checks it for null first.
	/// </summary>
	public Transform tfFinger;

	/// <summary>
	/// Objects hidden during the chat delay and shown again together with the chat in OnOpenChat.
	/// </summary>
	public GameObject[] delayedObjects;

	/// <summary>
	/// The step's number within its part. It is saved on Open and compared against literal values,
	/// and against FTUEPopup.Current.maxStep in OnClose, to pick the step-specific behaviour.
	/// </summary>
	public int stepNo;

	/// <summary>
	/// Stored on Open and forwarded along the nextStep chain, so that the last step in the chain
	/// receives the original callback.
	/// </summary>
	private OnFTUEClose _callback;
	/// <summary>
	/// Assigned only in the Lobby STAGE1 step 1 setup, so OnSetPlayerNamePressed depends on that
	/// step having been opened first.
	/// </summary>
	private InputField _nameField;
	private Image _mask;
	/// <summary>
	/// A random name shown as the placeholder text. It is sent to the server only when both the
	/// typed text and the placeholder text are empty.
	/// </summary>
	private string _generatedName;

	/// <summary>
	/// Gates OnContinued, so taps made while the chat is still delayed are ignored.
	/// </summary>
	bool _interactive = true;

	/// <summary>
	/// Input is blocked first and only re-enabled after setup, so taps during OnOpen, or during the
	/// chat delay, are dropped.
	/// </summary>
	public void Open(OnFTUEClose callback)
	{
		gameObject.SetActive(true);
		_callback = callback;
		_interactive = false;

		// The step number is saved before any setup runs, so the saved value reflects this step
		// even if later setup code throws.
		FTUEPopup.Save(stepNo);

		// A positive duration makes the step close itself. A player tap before then can also call
		// Close, which cancels this Invoke so the step closes once.
		if (duration > 0f)
		{
			Invoke("Close", duration);
		}

		// Runs before the chat is hidden. If the setup opens a popup whose close handler calls
		// Close, the chain can move on before the chat ever appears.
		OnOpen();

		// Finger placement happens only in OnOpenChat. A step with no chat delay is interactive at
		// once, and its finger stays wherever it already was.
		if (delayChat > 0f)
		{
			foreach (var item in delayedObjects)
			{
				item.SetActive(false);
			}

			if (goChat != null)
			{
				goChat.SetActive(false);

				// Re-reads the teletype from the chat object each time Open runs with a delay, so
				// OnContinued works with the text component of this chat.
				teletype = goChat.GetComponentInChildren<TextEffect>();
			}

			if (tfFinger != null)
                tfFinger.gameObject.SetActive(false);

			// Uses Unity's name-based Invoke. If OnOpenChat is renamed, the string here must be
			// changed with it.
			Invoke("OnOpenChat", delayChat);
			_interactive = false;
		}
		else
		{
			_interactive = true;
		}

		// The funnel event is reported after the setup, once per Open call, including each time a
		// step is reopened.
		NPA.NPAccount.Instance.ReportMapCustomEvent("funnel", new Dictionary<string, object>() {
			{"funnel_step", funnelString}
		});
	}

	/// <summary>
	/// Called from a player tap, the auto-close timer, popup close handlers and the name-change
	/// reply. The first thing it does is cancel any pending auto-close.
	/// </summary>
	public void Close()
	{
		CancelInvoke("Close");
		// Step actions such as board swaps, page scrolls and saved flags run while this step is
		// still active and before the next step's OnOpen, so the next step sees their effects.
		OnClose();

		gameObject.SetActive(false);

		if (nextStep != null)
		{
			nextStep.Open(_callback);
		}
		else if (_callback != null)
		{
			// Reached only when there is no next step, so the callback runs once at the end of the
			// chain and gets true.
			_callback(true);
		}

		// Stops any DOTween tweens that use this component as their target or id, so none keep
		// running on a closed step.
		DOTween.Kill(this);
	}
	/// <summary>
	/// Runs after delayChat seconds to reveal what Open hid. It then places the finger and unlocks
	/// taps, so a tap cannot arrive before the finger is positioned.
	/// </summary>
	void OnOpenChat()
    {
		foreach (var item in delayedObjects)
		{
			item.SetActive(true);
		}

		if (goChat != null)
		{
			goChat.SetActive(true);
		}

		if (tfFinger != null)
            tfFinger.gameObject.SetActive(true);
		
		// Positions are read now rather than in Open, so the target UI has had the whole delay to
		// finish its own layout or popups.
		SetActionPosition();
		_interactive = true;
	}

	/// <summary>
	/// Puts the finger on the world position of the UI element the step wants tapped. For example,
	/// in Lobby STAGE5 step 3 the finger goes to the second page tab, and OnClose of that step
	/// triggers PageScroll 1. Some branches also call FTUEPopup.Front, even when there is no
	/// finger.
	/// </summary>
	void SetActionPosition()
    {
		Debug.Log("PART1 - before Lobby Group ");
		if (group == FTUEStepGroup.Lobby)
		{
			Debug.Log("PART1 - before if CURRENTPART STAGE 1");
			if (FTUEPopup.CURRENTPART == FTUEPart.STAGE1)
			{
				Debug.Log("PART1 - before if stepNo");
				if (stepNo == 2)
				{
					Debug.Log("PART1 - before if tfFinger");
					if (tfFinger != null)
					{
						Debug.Log("PART1 - after if tfFinger");
						tfFinger.position = LobbyStage.Instance.stageButton.transform.position;
					}
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE5)
			{
				if (stepNo == 3)
				{
					if (tfFinger != null)
					{
						tfFinger.position = UIPageTabs.Instance.pageTabs[1].goNormal.transform.position;
					}
				}
				else if (stepNo == 5)
				{
					if (tfFinger != null)
					{
						tfFinger.position = UIPageTabs.Instance.pageTabs[2].goNormal.transform.position;
					}
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE8)
			{
				if (stepNo == 2)
				{
					if (tfFinger != null)
					{
						tfFinger.position = UIPageTabs.Instance.pageTabs[1].goNormal.transform.position;
					}
				}
				else if (stepNo == 3)
				{
					if (tfFinger != null)
					{
						tfFinger.position = UIMyTeam.Instance.myTeams[1].goEquip.transform.position;
					}
				}
				else if (stepNo == 4)
				{
					if (tfFinger != null)
					{
						tfFinger.position = UICreatures.Instance.GetCreaturePos("creature_giraffe");
					}
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE10)
			{
				if (stepNo == 1)
				{
					if (tfFinger != null)
					{
						tfFinger.position = UITopStar.Instance.tfCollect_chest.position;
					}
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE15)
			{
				if (stepNo == 2)
				{
					if (tfFinger != null)
					{
						tfFinger.position = UIPageTabs.Instance.pageTabs[1].goNormal.transform.position;
					}
				}
				else if (stepNo == 3)
				{
					if (tfFinger != null)
					{
						tfFinger.position = UIMyTeam.Instance.myTeams[2].goEquip.transform.position;
					}
				}
				else if (stepNo == 4)
				{
					if (tfFinger != null)
					{
						tfFinger.position = UICreatures.Instance.GetCreaturePos("creature_llama");
					}
				}
			}
		}
		else if (group == FTUEStepGroup.Gacha)
		{
			if (stepNo == 1)
			{
				if (tfFinger != null)
				{
					tfFinger.position = LobbyStage.Instance.gachaButtons[0].iconChest.transform.position;
				}
			}
			else if (stepNo == 2)
			{
				// Front is called before positioning, and runs even if tfFinger is null.
				FTUEPopup.Front();
				if (tfFinger != null)
				{
					tfFinger.position = ChestInfoPopup.GetUnlockButtonPos();
				}
			}
			else if (stepNo == 4)
			{
				if (tfFinger != null)
				{
					tfFinger.position = LobbyStage.Instance.gachaButtons[0].iconChest.transform.position;
				}
			}
		}
		else if (group == FTUEStepGroup.Upgrade)
		{
			if (stepNo == 1)
			{
				if (tfFinger != null)
				{
					tfFinger.position = UIPageTabs.Instance.pageTabs[1].goNormal.transform.position;
				}
			}
			else if (stepNo == 2)
			{
				if (tfFinger != null)
				{
					tfFinger.position = UIMyTeam.FTUEUpgradeSlot.iconCreature.transform.position;
				}
			}
			else if (stepNo == 3)
			{
				if (tfFinger != null)
				{
					tfFinger.position = UIMyTeam.FTUEUpgradeSlot.iconCreature.transform.position;
				}
			}
			else if (stepNo == 4)
			{
				if (tfFinger != null)
				{
					tfFinger.position = CreaturePopup.GetUpgradeButtonPos();
				}
			}
			else if (stepNo == 5)
			{
				// Step 5 of Upgrade has no finger target and only calls Front.
				FTUEPopup.Front();
			}
		}
    }

	/// <summary>
	/// Step setup that runs on every Open before the chat delay. In the lobby it opens popups,
	/// grants or equips creatures and animates buttons. On the board it loads the tutorial board,
	/// locks swaps and raises chosen positions above the mask. Steps that open a popup pass Close
	/// as that popup's close handler, so closing the popup advances the tutorial.
	/// </summary>
	void OnOpen()
	{
		if (group == FTUEStepGroup.Lobby)
		{
			if (FTUEPopup.CURRENTPART == FTUEPart.STAGE1)
			{
				if (stepNo == 1)
				{
					// The generated name is shown only as placeholder text, so the player can type
					// over it. OnSetPlayerNamePressed copies it in when the field is left empty.
					_generatedName = AiData.GetRandomName();
					// Needs an FTUEChangeName component on the same object. Without one, the next
					// line fails on a null reference.
					FTUEChangeName changeName = GetComponent<FTUEChangeName>();
					_nameField = changeName.inputAccount;
					_nameField.placeholder.GetComponent<Text>().text = _generatedName;
				}
				else if (stepNo == 2)
				{
					AnimatedButton stageButton = LobbyStage.Instance.stageButton;

					var anim = stageButton.GetComponent<Animator>();
					anim.enabled = true;
					anim.SetTrigger("Pulse");

					LobbyStage.Instance.goSetting.transform.SetParent(transform);
				}
				else if (stepNo == 3)
				{
					// Opens the selection popup for the stage after the player's current
					// PvEStageNo. If no data exists for that stage the popup is skipped, but Front
					// still runs.
					PvEData data = PvEData.GetStage(AccountManager.CurrentUser.PvEStageNo + 1);

					if (data != null)
					{
						SelectPvEPopup.Open(data, false);
					}

					FTUEPopup.Front();
				}
			}
			else if (FTUEPopup.CURRENTPART < FTUEPart.STAGE5)
			{
				// Enum comparison: STAGE1 was matched above, so this covers the parts after it and
				// before STAGE5, whatever their step number. The stage button is moved under this
				// step's object.
				AnimatedButton stageButton = LobbyStage.Instance.stageButton;
				stageButton.transform.SetParent(transform);

				var anim = stageButton.GetComponent<Animator>();
				anim.enabled = true;
				anim.SetTrigger("Pulse");

				LobbyStage.Instance.goSetting.transform.SetParent(transform);
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE5)
			{
				if (stepNo == 1)
				{
					// Closing the new-creature popup calls Close, which ends this step and opens
					// the next one.
					LobbyNewCreaturePopup.Open("creature_axolotl", new OnPopupClose(delegate ()
						{
							Close();
						}));
				}
				else if (stepNo == 6)
				{
					FTUEPopup.Front();

					AnimatedButton stageButton = LobbyStage.Instance.stageButton;

					var anim = stageButton.GetComponent<Animator>();
					anim.enabled = true;
					anim.SetTrigger("Pulse");
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE8)
			{
				if (stepNo == 1)
				{
					LobbyNewCreaturePopup.Open("creature_giraffe", new OnPopupClose(delegate ()
						{
							Close();
						}));
				}
				else if (stepNo == 2)
				{
					// Grants one giraffe only when the user already has a record for it with a
					// count of zero. A missing record (null) or a nonzero count leaves the
					// inventory unchanged.
					UserCreature creature = AccountManager.CurrentUser.GetCreature("creature_giraffe");
					if ((creature != null) && (creature.count == 0))
					{
						AccountManager.CurrentUser.AddCreature("creature_giraffe", 1);
						UICreatures.Instance.Reload();
					}
				}
				else if (stepNo == 5)
				{
					// Equips the creature, then reloads each view that exists so they show the new
					// team. UITeamScroll is not null-checked.
					AccountManager.CurrentUser.EquipCreature("creature_giraffe");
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
					UITeamScroll.Instance.MoveTeamSection();
				}
				else if (stepNo == 6)
				{
					AnimatedButton stageButton = LobbyStage.Instance.stageButton;

					var anim = stageButton.GetComponent<Animator>();
					anim.enabled = true;
					anim.SetTrigger("Pulse");
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE15)
			{
				if (stepNo == 1)
				{
					LobbyNewCreaturePopup.Open("creature_llama", new OnPopupClose(delegate ()
					{
						Close();
					}));
				}
				else if (stepNo == 2)
				{
					UserCreature creature = AccountManager.CurrentUser.GetCreature("creature_llama");
					if ((creature != null) && (creature.count == 0))
					{
						AccountManager.CurrentUser.AddCreature("creature_llama", 1);
						UICreatures.Instance.Reload();
					}
				}
				else if (stepNo == 5)
				{
					AccountManager.CurrentUser.EquipCreature("creature_llama");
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
					UITeamScroll.Instance.MoveTeamSection();
				}
				else if (stepNo == 6)
				{
					AnimatedButton stageButton = LobbyStage.Instance.stageButton;

					var anim = stageButton.GetComponent<Animator>();
					anim.enabled = true;
					anim.SetTrigger("Pulse");
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE20)
			{
				if (stepNo == 1)
				{
					LobbyStage.Instance.goBattleDisabled.SetActive(true);
					LobbyStage.Instance.goMedal.SetActive(false);
					LobbyStage.Instance.goGachaButtons.SetActive(false);
				}
				else if (stepNo == 2)
				{
					LobbyStage.Instance.battleButton.gameObject.SetActive(true);
					LobbyStage.Instance.fxBattleUnlock.SetActive(true);
					LobbyStage.Instance.goBattleDisabled.SetActive(false);

					GameObject goMedal = LobbyStage.Instance.goMedal;
					goMedal.SetActive(true);
					// Slides the medal in from the side. For example, with x = 0 it starts at
					// local x 1152 and LeanTween moves it back to 0 over one second. The gacha
					// buttons below do the same on the y axis, starting 1152 below their rest
					// position.
					float x = goMedal.transform.localPosition.x;
					goMedal.transform.localPosition += Vector3.right * 1152;
					LeanTween.moveLocalX(goMedal, x, 1f).setOnComplete(delegate () { });

					GameObject goGachaButtons = LobbyStage.Instance.goGachaButtons;
					goGachaButtons.SetActive(true);
					float y = goGachaButtons.transform.localPosition.y;
					goGachaButtons.transform.localPosition += Vector3.down * 1152;
					LeanTween.moveLocalY(goGachaButtons, y, 1f).setOnComplete(delegate () { });

				}

				else if (stepNo == 3)
				{
					LobbyStage.Instance.fxBattleUnlock.SetActive(false);
				}
			}

        }
		else if (group == FTUEStepGroup.Gacha)
		{

		}
		else if (group == FTUEStepGroup.Upgrade)
		{
			if (stepNo == 4)
			{
				FTUEPopup.Front();
			}
		}
		else if (group == FTUEStepGroup.Arena)
		{
			//skip
		}
		else
		{
			if (FTUEPopup.CURRENTPART == FTUEPart.STAGE1)
			{
				if (stepNo == 1)
				{
					// Board steps lock swaps with lockSwap and release them in a later step. Here
					// the lock set in STAGE1 step 1 lasts until step 5 closes.
					PlayStage.Instance.lockSwap = true;

					// On the board, every branch whose step 1 sets anything up calls LoadFTUELocal
					// first.
					CreatureController.LoadFTUELocal();
					CreatureController.Instance.transform.Translate(Vector3.left * 2f);

					UIController.Instance.goDamage.SetActive(false);
					UIController.Instance.goPause.SetActive(false);

				}
				else if (stepNo == 3)
				{
					// The set of raised board positions includes the pair that OnClose swaps for
					// this step. Here (1, 5) is swapped to the right, so the raised positions and
					// the scripted swap must be changed together.
					PlayStage.Instance.goFTUEMask.SetActive(true);

                    PlayStage.Instance.SetSortingOrder(1, 5, 2);
                    PlayStage.Instance.SetSortingOrder(1, 7, 2);
                    PlayStage.Instance.SetSortingOrder(1, 8, 2);


                }
            }
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE2)
			{
				if (stepNo == 1)
				{
					CreatureController.LoadFTUELocal();
				}
				else if (stepNo == 2)
				{
					// Swaps stay locked from this step through its scripted swap, and the next
					// step's setup sets lockSwap to false again.
					PlayStage.Instance.lockSwap = true;

					PlayStage.Instance.goFTUEMask.SetActive(true);

					PlayStage.Instance.SetSortingOrder(3, 4, 2);
					PlayStage.Instance.SetSortingOrder(4, 3, 2);
					PlayStage.Instance.SetSortingOrder(4, 5, 2);
					PlayStage.Instance.SetSortingOrder(4, 6, 2);
                }
				else if (stepNo == 3)
				{
					// Step 3 reopens swapping while the mask shows only (6, 3), (4, 4) and (5, 4).
					// OnClose then swaps (6, 3) to the right.
					PlayStage.Instance.lockSwap = false;

					PlayStage.Instance.goFTUEMask.SetActive(true);

					PlayStage.Instance.SetSortingOrder(6, 3, 2);
					PlayStage.Instance.SetSortingOrder(4, 4, 2);
					PlayStage.Instance.SetSortingOrder(5, 4, 2);
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE3)
			{
				if (stepNo == 1)
				{
					CreatureController.LoadFTUELocal();
				}
                else if (stepNo == 2)
                {
                    PlayStage.Instance.lockSwap = true;

                    PlayStage.Instance.goFTUEMask.SetActive(true);

                    PlayStage.Instance.SetSortingOrder(2, 2, 2);
                    PlayStage.Instance.SetSortingOrder(2, 3, 2);
                    PlayStage.Instance.SetSortingOrder(2, 5, 2);
                    PlayStage.Instance.SetSortingOrder(3, 4, 2);
                    PlayStage.Instance.SetSortingOrder(4, 4, 2);
                }
				else if (stepNo == 3)
				{
					PlayStage.Instance.lockSwap = false;

					PlayStage.Instance.goFTUEMask.SetActive(true);

					PlayStage.Instance.SetSortingOrder(3, 6, 2);
					PlayStage.Instance.SetSortingOrder(4, 4, 2);
					PlayStage.Instance.SetSortingOrder(4, 5, 2);
                }
            }
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE4)
			{
				if (stepNo == 1)
				{
					CreatureController.LoadFTUELocal();
				}
				else if (stepNo == 2)
				{
					PlayStage.Instance.lockSwap = true;

					PlayStage.Instance.goFTUEMask.SetActive(true);

					PlayStage.Instance.SetSortingOrder(6, 4, 2);
					PlayStage.Instance.SetSortingOrder(5, 2, 2);
					PlayStage.Instance.SetSortingOrder(5, 3, 2);
					PlayStage.Instance.SetSortingOrder(5, 5, 2);
					PlayStage.Instance.SetSortingOrder(5, 6, 2);
				}
				else if (stepNo == 3)
				{
					PlayStage.Instance.lockSwap = false;

					PlayStage.Instance.goFTUEMask.SetActive(true);

					PlayStage.Instance.SetSortingOrder(5, 4, 2);
					PlayStage.Instance.SetSortingOrder(5, 5, 2);
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE5)
			{
				if (stepNo == 1)
				{
					CreatureController.LoadFTUELocal();
				}
				else if (stepNo == 2)
				{
					PlayStage.Instance.goFTUEMask.SetActive(true);

					PlayStage.Instance.SetSortingOrder(4, 5, 2);
					PlayStage.Instance.SetSortingOrder(5, 6, 2);
					PlayStage.Instance.SetSortingOrder(6, 6, 2);
                }
            }
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE6)
			{
				if (stepNo == 3)
				{
					PlayStage.Instance.lockSwap = true;
				}
				else if (stepNo == 4)
				{
					PlayStage.Instance.goFTUEMask.SetActive(true);

					// The ability item is raised to order 2 while the mask is up, and OnClose of
					// this step puts it back to 0. A null item is skipped both times.
					Item item1 = PlayStage.Instance.GetAbility1();
					if (item1 != null)
					{
						item1.SetSortingOrder(2);
					}
				}
			}
            else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE8)
            {
				if (stepNo == 2)
				{
                    // On the board, obstacle and goal introductions open an info popup, and
                    // closing that popup closes the step.
                    ObstacleData data = ObstacleData.Get("obstacle_guard00");
					ObstaclePopup.Open(data, new OnPopupClose(delegate ()
					{
						Close();
					}));
				}
				else if (stepNo == 3)
				{
					PlayStage.Instance.goFTUEMask.SetActive(true);

					PlayStage.Instance.SetSortingOrder(6, 1, 2);
                    PlayStage.Instance.SetSortingOrder(5, 2, 2);
                    PlayStage.Instance.SetSortingOrder(7, 2, 2);
                }
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE10)
			{
				if (stepNo == 2)
				{
					PlayStage.Instance.goFTUEMask.SetActive(true);

					PlayStage.Instance.SetSortingOrder(2, 7, 2);
                    PlayStage.Instance.SetSortingOrder(3, 6, 2);
                    PlayStage.Instance.SetSortingOrder(4, 6, 2);
                }
				else if (stepNo == 3)
				{
					PlayStage.Instance.lockSwap = true;
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE14)
			{
				if (stepNo == 2)
				{
                    ObstacleData data = ObstacleData.Get("obstacle_freeze00");
					ObstaclePopup.Open(data, new OnPopupClose(delegate ()
					{
						Close();
					}));
				}
				else if (stepNo == 3)
				{
					PlayStage.Instance.goFTUEMask.SetActive(true);

                    PlayStage.Instance.SetSortingOrder(5, 0, 2);
                    PlayStage.Instance.SetSortingOrder(4, 1, 2);
                    PlayStage.Instance.SetSortingOrder(6, 1, 2);
                    PlayStage.Instance.SetSortingOrder(7, 1, 2);
                }
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE24)
			{
				if (stepNo == 1)
				{
                    ObstacleData data = ObstacleData.Get("obstacle_fire00");
					ObstaclePopup.Open(data, new OnPopupClose(delegate ()
					{
						Close();
					}));
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE44)
			{
				if (stepNo == 1)
				{
					// Opens the goal popup with the SWEEP key, a fixed description and the
					// matching objective type. Closing it advances the tutorial.
					NewGoalPopup.Open("SWEEP", "Create Sweep Power gems by matching four gems in a line. Then use the Sweeps.", OBJECTIVE_TYPE.POWERGEM_SWEEP, new OnPopupClose(delegate ()
					{
						Close();
					}));
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE54)
			{
				if (stepNo == 1)
				{
                    ObstacleData data = ObstacleData.Get("obstacle_storm00");
					ObstaclePopup.Open(data, new OnPopupClose(delegate ()
					{
						Close();
					}));
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE57)
			{
				if (stepNo == 1)
				{
					NewGoalPopup.Open("BOMB", "Create Bomb Power gems by matching five gems in a \"L\" or \"T\" shape. Then detonate the Bombs.", OBJECTIVE_TYPE.POWERGEM_BOMB, new OnPopupClose(delegate ()
					{
						Close();
					}));
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE73)
			{
				if (stepNo == 1)
				{
                    ObstacleData data = ObstacleData.Get("obstacle_cloud00");
					ObstaclePopup.Open(data, new OnPopupClose(delegate ()
					{
						Close();
					}));
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE83)
			{
				if (stepNo == 1)
				{
                    ObstacleData data = ObstacleData.Get("obstacle_boulder00");
					ObstaclePopup.Open(data, new OnPopupClose(delegate ()
					{
						Close();
					}));
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE94)
			{
				if (stepNo == 1)
				{
                    ObstacleData data = ObstacleData.Get("obstacle_cage00");
					ObstaclePopup.Open(data, new OnPopupClose(delegate ()
					{
						Close();
					}));
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE104)
			{
				if (stepNo == 1)
				{
                    ObstacleData data = ObstacleData.Get("obstacle_void00");
					ObstaclePopup.Open(data, new OnPopupClose(delegate ()
					{
						Close();
					}));
				}
			}
		}
	}

	/// <summary>
	/// Actions run when a step ends. In the lobby they press buttons, scroll pages and save
	/// completion flags. On the board they drop the mask and perform the scripted swap, and for
	/// parts 1 to 5 they send a completion event on the last step.
	/// </summary>
	void OnClose()
	{
		if (group == FTUEStepGroup.Lobby)
		{
			if (FTUEPopup.CURRENTPART == FTUEPart.STAGE1)
			{
				if (stepNo == 3)
				{
					SelectPvEPopup.FTUEBattlePressed();
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE5)
			{
				if (stepNo == 3)
				{
					// Pairs with the finger placed on the second page tab in SetActionPosition, so
					// the page the finger pointed at is the one scrolled to.
					UnityEventManager.TriggerIntEvent("PageScroll", 1);
				}
				else if (stepNo == 5)
				{
					UnityEventManager.TriggerIntEvent("PageScroll", 2);

					AnimatedButton stageButton = LobbyStage.Instance.stageButton;

					var anim = stageButton.GetComponent<Animator>();
					anim.enabled = true;
					anim.SetTrigger("Pulse");
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE8)
			{
				if (stepNo == 2)
				{
					UnityEventManager.TriggerIntEvent("PageScroll", 1);
				}
				else if (stepNo == 3)
				{
					UITeamScroll.Instance.MoveCreatureSection(true);
				}
				else if (stepNo == 5)
				{
					UnityEventManager.TriggerIntEvent("PageScroll", 2);

					AnimatedButton stageButton = LobbyStage.Instance.stageButton;

					var anim = stageButton.GetComponent<Animator>();
					anim.enabled = true;
					anim.SetTrigger("Pulse");
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE10)
			{
				if (stepNo == 1)
				{
					UITopStar.Instance.OnGachaPressed();
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE15)
			{
				if (stepNo == 2)
				{
					UnityEventManager.TriggerIntEvent("PageScroll", 1);
				}
				else if (stepNo == 3)
				{
					UITeamScroll.Instance.MoveCreatureSection(true);
				}
				else if (stepNo == 5)
				{
					UnityEventManager.TriggerIntEvent("PageScroll", 2);
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE16)
			{
				if (stepNo == 1)
				{
					AppReviewPopup.Open();
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE20)
			{
				if (stepNo == 6)
				{
					AnimatedButton battleButton = LobbyStage.Instance.battleButton;

					var anim = battleButton.GetComponent<Animator>();
					anim.enabled = true;
					anim.SetTrigger("Pulse");

					Debug.Log("Adjust Content Complet: " + FTUEPopup.CURRENTPART);
					com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("<ADJUST_EVENT_TOKEN_LOBBY_20>"));
				}
			}

			// Writes a flag named from the part on every Lobby step close, not only the last one.
			// For example, STAGE5 gives SPROUTS_FTUE_LOBBY_STAGE_STAGE5, because string.Format
			// writes the enum name.
			SecurityPlayerPrefs.SetInt(string.Format("SPROUTS_FTUE_LOBBY_STAGE_{0}", FTUEPopup.CURRENTPART), 1);
		}
		else if (group == FTUEStepGroup.Gacha)
		{
			if (stepNo == 1)
			{
				LobbyStage.Instance.gachaButtons[0].OnGachaPressed();
			}
			else if (stepNo == 2)
			{
				ChestInfoPopup.Unlock();
			}
			else if (stepNo == 4)
			{
				LobbyStage.Instance.gachaButtons[0].OnGachaPressed();
			}

			// The Gacha, Upgrade and Arena groups each set one fixed flag on every close, whatever
			// the step number.
			SecurityPlayerPrefs.SetInt("SPROUTS_FTUE_LOBBY_GACHA", 1);
		}
		else if (group == FTUEStepGroup.Upgrade)
		{
			if (stepNo == 1)
			{
				UnityEventManager.TriggerIntEvent("PageScroll", 1);
			}
			else if (stepNo == 2)
			{
				Animator anim = UIMyTeam.FTUEUpgradeSlot.iconCreature.GetComponent<Animator>();
                anim.SetTrigger("Clicked");
            }
			else if (stepNo == 3)
			{
				CreaturePopup.Open(UIMyTeam.FTUEUpgradeSlot.creatureName, null);
			}
			else if (stepNo == 4)
			{
				CreaturePopup.OnFTUEUpgrade();
			}
			else if (stepNo == 5)
			{
				if (UpgradePopup.IsOpen)
				{
					UpgradePopup.Close();
				}
			}
			else if (stepNo == 7)
			{
				CreaturePopup.Close();
				UnityEventManager.TriggerIntEvent("PageScroll", 2);
			}

			SecurityPlayerPrefs.SetInt("SPROUTS_FTUE_LOBBY_UPGRADE", 1);
		}
		else if (group == FTUEStepGroup.Arena)
		{
			SecurityPlayerPrefs.SetInt("SPROUTS_FTUE_LOBBY_ARENA", 1);
		}
		else
		{
			// Reads FTUEPopup.Current.maxStep for every board close, so the current popup must
			// exist even for parts that never use the value.
			int maxStep = FTUEPopup.Current.maxStep;

			if (FTUEPopup.CURRENTPART == FTUEPart.STAGE1)
			{
				if (stepNo == 3)
				{
					PlayStage.Instance.goFTUEMask.SetActive(false);
					// The mask is removed before the scripted swap, so the swap plays on the full
					// board.
					PlayStage.Instance.OnDoSwapItem(1, 5, SWAP_DIRECTION.RIGHT);
				}
                else if (stepNo == 5)
                {
                    PlayStage.Instance.lockSwap = false;

                    UIController.Instance.Show();
                    PowerUpController.Instance.Show();
                    AIPowerUpController.Instance.Show();
                }

                // The completion event fires only when the step is the part's last. A part whose
                // last step has no branch above still sends the event.
                if (stepNo == maxStep)
                {
                    Debug.Log("Adjust Content Complet: " + FTUEPopup.CURRENTPART);
                    com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("<ADJUST_EVENT_TOKEN_PART_1>"));
                }
            }
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE2)
			{
				if (stepNo == 2)
				{
					PlayStage.Instance.goFTUEMask.SetActive(false);
					PlayStage.Instance.OnDoSwapItem(3, 4, SWAP_DIRECTION.BOTTOM);
				}
				else if (stepNo == 3)
				{
					PlayStage.Instance.goFTUEMask.SetActive(false);
					PlayStage.Instance.OnDoSwapItem(6, 3, SWAP_DIRECTION.RIGHT);
				}

				if (stepNo == maxStep)
				{
					Debug.Log("Adjust Content Complet: " + FTUEPopup.CURRENTPART);
					com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("<ADJUST_EVENT_TOKEN_PART_2>"));
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE3)
			{
				if (stepNo == 2)
				{
					PlayStage.Instance.goFTUEMask.SetActive(false);
					PlayStage.Instance.OnDoSwapItem(2, 5, SWAP_DIRECTION.LEFT);
				}
				else if (stepNo == 3)
				{
					PlayStage.Instance.goFTUEMask.SetActive(false);
					PlayStage.Instance.OnDoSwapItem(3, 6, SWAP_DIRECTION.BOTTOM);
				}

				if (stepNo == maxStep)
				{
					Debug.Log("Adjust Content Complet: " + FTUEPopup.CURRENTPART);
					com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("<ADJUST_EVENT_TOKEN_PART_3>"));
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE4)
			{
				if (stepNo == 2)
				{
					PlayStage.Instance.goFTUEMask.SetActive(false);
					PlayStage.Instance.OnDoSwapItem(6, 4, SWAP_DIRECTION.TOP);
				}
				else if (stepNo == 3)
				{
					PlayStage.Instance.goFTUEMask.SetActive(false);
					PlayStage.Instance.OnDoSwapItem(5, 4, SWAP_DIRECTION.RIGHT);
				}

				if (stepNo == maxStep)
				{
					Debug.Log("Adjust Content Complet: " + FTUEPopup.CURRENTPART);
					com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("<ADJUST_EVENT_TOKEN_PART_4>"));
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE5)
			{
				if (stepNo == 2)
				{
					PlayStage.Instance.goFTUEMask.SetActive(false);
					PlayStage.Instance.OnDoSwapItem(4, 5, SWAP_DIRECTION.RIGHT);
				}

				if (stepNo == maxStep)
				{
					Debug.Log("Adjust Content Complet: " + FTUEPopup.CURRENTPART);
					com.adjust.sdk.Adjust.trackEvent(new com.adjust.sdk.AdjustEvent("<ADJUST_EVENT_TOKEN_PART_5>"));
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE6)
			{
				if (stepNo == 3)
				{
					// In STAGE6 and STAGE10, step 3 both locks (in OnOpen) and unlocks (here)
					// swapping, so swaps are locked only while that step is shown.
					PlayStage.Instance.lockSwap = false;
				}
				else if (stepNo == 4)
				{
					PlayStage.Instance.goFTUEMask.SetActive(false);

					Item item1 = PlayStage.Instance.GetAbility1();
					if (item1 != null)
					{
						item1.SetSortingOrder(0);
					}
				}
			}
            else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE8)
            {
                if (stepNo == 3)
                {
					PlayStage.Instance.goFTUEMask.SetActive(false);
					PlayStage.Instance.OnDoSwapItem(6, 1, SWAP_DIRECTION.RIGHT);
				}
            }
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE10)
			{
				if (stepNo == 2)
				{
					PlayStage.Instance.goFTUEMask.SetActive(false);
					PlayStage.Instance.OnDoSwapItem(2, 7, SWAP_DIRECTION.LEFT);
				}
				else if (stepNo == 3)
				{
					PlayStage.Instance.lockSwap = false;
				}
			}
			else if (FTUEPopup.CURRENTPART == FTUEPart.STAGE14)
            {
				if (stepNo == 3)
				{
					PlayStage.Instance.goFTUEMask.SetActive(false);
					PlayStage.Instance.OnDoSwapItem(5, 0, SWAP_DIRECTION.RIGHT);
				}
			}
		}
	}

	/// <summary>
	/// Entry point for a tap. The first tap finishes text that is still typing, and a tap on
	/// completed text closes the step. Taps are ignored while _interactive is false.
	/// </summary>
	public void OnContinued()
	{
		if (!_interactive)
		{
			return;
		}

		// Without a teletype reference the tap closes the step directly.
		if (teletype != null && !teletype.TeleTypeComplete)
		{
			teletype.CompleteTeletype();
		}
		else
		{
			Close();
		}
	}

	/// <summary>
	/// Naming step handler. It fills in the placeholder when the field is empty, rejects names that
	/// are too long, sends the name to the server and closes the step when the reply arrives.
	/// </summary>
	public void OnSetPlayerNamePressed()
	{
		// An empty field takes the placeholder text, which OnOpen filled with the generated name.
		if (string.IsNullOrEmpty(_nameField.text))
		{
			_nameField.text = _nameField.placeholder.GetComponent<Text>().text;
		}

		// An over-long name shows a warning and returns without closing, so the step stays open
		// and the player can edit the name.
		if (_nameField.text.Length > UserDef.MAX_NAME_TEXT)
		{
			WarningPopup.Open("ERROR_TITLE_GENERAL", "Up to 16 characters.");
			return;
		}

		// This is true whenever the placeholder text was non-empty. The branch that uses
		// _generatedName runs only when both the typed text and the placeholder are empty.
		if (!string.IsNullOrEmpty(_nameField.text))
        {
            ApiSender.Instance.P_USER_CHANGE_NAME(_nameField.text, delegate (JSONObject recv)
            {
                if ((int)recv["errno"].n == ReturnCode.OK)
                {
					LobbyStage.OpenTopMenu();

                    NPA.NPAccount.Instance.ReportMapCustomEvent("user_creation", new Dictionary<string, object>() {
                        {"username", _nameField.text},
                        {"source", "client"}
                    });
                }
                // Close runs whatever the errno, so the tutorial moves on even when the server
                // rejects the name. The top menu and the user_creation event happen only on
                // ReturnCode.OK.
                Close();
            });
        }
        else
        {
            // This path reports no user_creation event, and it also closes the step whatever the
            // result.
            ApiSender.Instance.P_USER_CHANGE_NAME(_generatedName, delegate (JSONObject recv)
            {
                if ((int)recv["errno"].n == ReturnCode.OK)
                {
					LobbyStage.OpenTopMenu();
                }

                Close();
            });
        }
	}
}
