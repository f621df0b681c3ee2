/*
 * Runs the chest-opening screen. Show hides the lobby and calls Reload, which queues one step for
 * gold, one for gems and one per pending creature, in that order. Each OpenGacha call pops the
 * head step and starts a reveal: a coin mesh flies along a path, then the result panel is filled
 * in and the reward counts up. After each reveal, RunReload sets the stage back to Ready, or to
 * Closed when the queue is empty; once Closed, it opens GachaPopup with every creature collected.
 * Running lasts from a reveal's start until its RunReload.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System;

/// <summary>
/// Ready accepts a new open, Running covers a reveal in flight, and Closed means the queue ran out.
/// </summary>
public enum GachaState
{
	Ready,
	Running,
	Closed
}

public class GachaStage : SceneSingleton<GachaStage>
{ 

	[Header("[ Gacha ]")]
	public GameObject goContent;
	public GameObject	goGachaCanvas;
	public Canvas		cGachaCanvas;

	[Header("[ UI Chest ]")]
	public UIChest		chestButton;

	[Header("[ Coin Path and Coin Object ]")]
	public CoinPath[]	rewardPaths;
	public MeshRenderer[] mshRewardCoins;

	[Header("[ Reward Result ]")]
	public TextMeshProUGUI getCount;
	public TextMeshProUGUI txtCreatureName;
	public TextMeshProUGUI txtDesc;
	public TextMeshProUGUI upgradeCount;
	public GameObject goUpgradeBase;
	public Image activeProgress;
	public GameObject goGold;
	public GameObject goGem;
	public GameObject goLevelUp;
	public GameObject goLevelUp_normal;
	public Animator		levelUpAnimator;
	public GameObject goProgress;

	[Header("[ Chest Remaining ]")]
	public TextMeshProUGUI getCoin;
	public TextMeshProUGUI txtRemainging;
	
	private GachaState 	_gstate;
	
	/// <summary>
	/// These hold the latest reveal's coin and its move, rotate and scale tweens, for
	/// OBackgroundPressed.
	/// </summary>
	private GameObject	_objTweening;
	private LTDescr		_playSpline;
	private LTDescr		_playRotate;
	private LTDescr		_playScale;

	/// <summary>
	/// _creatures gathers every creature revealed since Reload and is handed to GachaPopup at the
	/// end; _gachaSteps is the queue whose head OpenGacha consumes.
	/// </summary>
	private List<GachaCreature> _creatures = new List<GachaCreature>();
	private List<GachaResult>	_gachaSteps = new List<GachaResult>();

	// Static functions /////////////////////////////////
	//
	public static void Show(string chestName)
	{
		LobbyStage.Hide();

		if(_instance!=null)
		{
			UnityEventManager.TriggerStringEvent("ChangeBackground", "gacha");

			_instance.goContent.SetActive(true);
			_instance.goGachaCanvas.SetActive(true);
			_instance.Reload(chestName);
		}
	}

	/// <summary>
	/// The background returns to the current PvE map and the lobby comes back even without an
	/// instance; the currency bar reloads only with one.
	/// </summary>
	public static void Hide()
	{
		if(_instance!=null)
		{
			_instance.goContent.SetActive(false);
			_instance.goGachaCanvas.SetActive(false);

			UITopCurrency.Reload();
		}
		
		UnityEventManager.TriggerStringEvent("ChangeBackground", PvEMapData.Current.map);
		
		
		LobbyStage.Show();
		FTUEPopup.ReloadOnUpgrade();
		
	}

	public static bool IsOpen 
	{
		get { return _instance.goContent.activeInHierarchy; }
	}

	// Overriden ////////////////////////////////////////
	//
	protected override void OnInit()
	{
		CanvasScaler cs = cGachaCanvas.GetComponent<CanvasScaler>();				

		// Check Resolution ratio
		Rect rtResolution = cGachaCanvas.pixelRect;
		if(rtResolution.width / cGachaCanvas.pixelRect.height < cs.referenceResolution.x / cs.referenceResolution.y)
		{
			cs.matchWidthOrHeight = 0;
			
			Debug.Log("Resolution: "+cGachaCanvas.pixelRect.width+", "+cGachaCanvas.pixelRect.height);

			goUpgradeBase.transform.localScale = Vector3.one *1.3f;
		}
	}

	// Public functions /////////////////////////////////
	//
	public void Reload(string chestName)
	{
		_gstate = GachaState.Ready;
		txtRemainging.text = "Tap to Open!";

		ResetGachaBox();
		_creatures.Clear();

		chestButton.InitChest(chestName);
		
		AudioManager.Instance.PlayBackgroundMusic(AudioManager.Instance.bgm_gacha, 0.1f, 1);

		_gachaSteps.Clear();

		if(AccountManager.CurrentUser.openGachaGold>0)
			_gachaSteps.Add(GachaResult.Gold);

		if(AccountManager.CurrentUser.openGachaGem>0)
			_gachaSteps.Add(GachaResult.Gem);

		for(int i=0; i<AccountManager.CurrentUser.openGachaCreatures.Count; i++)
		{
			_gachaSteps.Add(GachaResult.Creature);
		}
	}

	/// <summary>
	/// Slot 3 is hidden too; the reveals only copy its transform as a starting pose.
	/// </summary>
	public void ResetGachaBox()
	{
		for(int i=0; i<mshRewardCoins.Length; i++)
		{
			mshRewardCoins[i].gameObject.SetActive(false);
		}

		goUpgradeBase.SetActive(false);
	}

	public void OnBackPressed()
	{
		GachaPopup.Close();
	}

	public bool AvailableGacha()
	{
		if(_gstate == GachaState.Ready)
			return true;

		return false;
	}

	/// <summary>
	/// Returns false on an empty queue. This method does not check _gstate itself; AvailableGacha
	/// reports whether a reveal is still running.
	/// </summary>
	public bool OpenGacha()
	{
		if(_gachaSteps.Count == 0)
			return false;
		
		AudioManager.Instance.OpenChestAudio();

		if(_gachaSteps[0] == GachaResult.Creature)
		{
			RunOpenCreature();
		}
		else if(_gachaSteps[0] == GachaResult.Gold)
		{
			RunOpenCoin();
		}
		else if(_gachaSteps[0] == GachaResult.Gem)
		{
			RunOpenGem();
		}

		// Remove
		_gachaSteps.RemoveAt(0);

		return true;
	}

	/// <summary>
	/// Peeks at the head step without removing it, giving None when the queue is empty.
	/// </summary>
	public GachaResult NextResult
	{
		get
		{
			if(_gachaSteps.Count == 0)
				return GachaResult.None;

			return _gachaSteps[0];
		}
	}

	public GachaState CurrentState
	{
		get { return _gstate; }
	}

	/// <summary>
	/// Acts only while a reveal is Running and its coin still has live tweens, so tweens from a
	/// finished reveal are left alone.
	/// </summary>
	public void OBackgroundPressed()
	{
		Debug.Log("OBackgroundPressed!");

		if(_gstate == GachaState.Running && _objTweening != null && LeanTween.isTweening(_objTweening))
		{
			if(_playSpline!=null) _playSpline.setTime(0);
			if(_playRotate!=null) _playRotate.setTime(0);
			if(_playScale!=null) _playScale.setTime(0);
		}
	}

	// Coroutines
	void CountCreatureRewards(GachaCreature gCreature, int costCard, int costGold)
	{
		int nOpenCount = gCreature.getCount;
		float animDuration = 1;
		float animIncrement = Mathf.Min(animDuration/nOpenCount, 0.1f);
		// The bar keeps the owned amount RunCreatureFlying set, and each step fills one more card:
		// the first target is (totalCount+1)/costCard, with the count it shows. With 4 cards and a
		// cost of 10, the targets are 0.5, 0.6 and 0.7.
		float fillCount = (float)gCreature.totalCount / (float)costCard;

		float fillStep = 1f / costCard;

		float delay = 0;
		int displayCount = gCreature.totalCount;
		for(int i=0; i<nOpenCount; i++)
		{
			fillCount += fillStep;
			LeanTween.scaleX(goProgress, 1.1f, animIncrement/4).setDelay(delay);
			activeProgress.DOFillAmount(fillCount, animIncrement).SetDelay(delay).OnComplete(()=>{
				displayCount++;

				upgradeCount.text = string.Format("{0}/{1}",  displayCount, costCard);
				
				LeanTween.scaleX(goProgress, 1f, animIncrement/4);

				// Once the displayed count reaches the card cost, the bar switches to the level-up
				// look. The button jumps when the gold covers costGold.
				if(displayCount>=costCard)
				{
					goLevelUp.SetActive(true);
					goLevelUp_normal.SetActive(false);

					activeProgress.overrideSprite = Resources.Load<Image>("Prefabs/Sprites/UI/bar_upgrade_active").sprite;

					if(AccountManager.CurrentUser.CurrentGold >= costGold)
					{
						levelUpAnimator.Play("Jump");
					}
					else
					{
						levelUpAnimator.Play("Idle");
					}
				}
			});

			delay += animIncrement;
		}
	}

	/// <summary>
	/// Counts from currencyOwned - currencyReward up to currencyOwned, so the balance must already
	/// include the reward. For 250 on a balance of 1000, the count shows 750 and then adds 25 ten
	/// times, 0.05 s apart. A reward of 0 still runs one step of 0.
	/// </summary>
	void CountCurrencyRewards(int currencyOwned, int currencyReward)
	{
		int nOpenCount = Mathf.Clamp(currencyReward, 1, 10);
		float animDuration = 0.5f;
		float animIncrement = animDuration/nOpenCount;
		float displayIncrement = (float)currencyReward/nOpenCount;

		float delay = 0;
		float displayCount = (currencyOwned-currencyReward);

		upgradeCount.text = displayCount.ToString();

		for(int i=0; i<nOpenCount; i++)
		{
			LeanTween.scaleX(goProgress, 1.1f, animIncrement/4).setDelay(delay).setOnComplete(()=>
			{
				 displayCount = displayCount + displayIncrement;
				// "#,0" shows the float with group separators and no decimals.
				upgradeCount.text = string.Format("{0:#,0}",  displayCount);
				
				LeanTween.scaleX(goProgress, 1f, animIncrement/4);
			});

			delay += animIncrement;
		}
	}

	/// <summary>
	/// After the short wait, a Closed stage clears the box and opens the popup with all creatures
	/// gathered since Reload.
	/// </summary>
	private IEnumerator RunReload(string creatureName)
	{
		_gstate = GachaState.Ready;
		
		if(_gachaSteps.Count == 0)
		{
			_gstate = GachaState.Closed;
		}

		yield return new WaitForSeconds(0.1f);

		if(_gstate == GachaState.Closed)
		{
			ResetGachaBox();
			txtRemainging.text = string.Empty;

			GachaPopup.Open( _creatures, null);
		}
	}

	// Open GachaStage
	void RunOpenCreature()
	{
		Debug.Log("RunOpenCreature");

		GachaCreature gCreature = AccountManager.CurrentUser.GetOpenGachaCreature();		
		_creatures.Add(gCreature);

		MeshRenderer mshRewardCoin = Resources.Load<MeshRenderer>(gCreature.cData.coin);
		MeshRenderer mshRamdomCoin = Resources.Load<MeshRenderer>(gCreature.cData.RandomCoin);

		mshRewardCoins[0].materials = mshRamdomCoin.sharedMaterials;
		mshRewardCoins[0].gameObject.SetActive(true);


		mshRewardCoins[0].transform.localPosition = mshRewardCoins[3].transform.localPosition;
		mshRewardCoins[0].transform.localRotation = mshRewardCoins[3].transform.localRotation;
		mshRewardCoins[0].transform.localScale = mshRewardCoins[3].transform.localScale;

		int costCard = UpgradeData.GetNextCostCard(gCreature.level);
		int costGold = UpgradeData.GetNextCostGold(gCreature.level);
		float fillStart = (float)gCreature.totalCount / costCard;

		UserCreature uCreature = null;
		string creatureName = gCreature.name;
		if(!string.IsNullOrEmpty(creatureName))
		{
			uCreature = AccountManager.CurrentUser.GetCreature(creatureName);
		}
		
		_gstate = GachaState.Running;

		_objTweening = mshRewardCoins[0].gameObject;

		_playSpline = LeanTween.moveSpline(mshRewardCoins[0].gameObject, rewardPaths[0].GetVectors(), 0.5f).setEaseOutQuad();
		_playScale = LeanTween.scale(mshRewardCoins[0].gameObject, Vector3.one*2, 0.5f);
		_playRotate = LeanTween.rotateAroundLocal(mshRewardCoins[0].gameObject, Vector3.forward, 1890f, 0.6f).setEaseOutQuad().setOnComplete(()=>{

			// If it is a new creature
			if(uCreature != null && uCreature.level == 1 && uCreature.count == gCreature.getCount)
			{				
				if(NewCreaturePopup.IsOpen) 
					NewCreaturePopup.Close();
				
				NewCreaturePopup.Open(creatureName, ()=>{
					
					RunCreatureFlying(gCreature, mshRewardCoin, costCard, costGold, fillStart);
				});
			}
			else
				RunCreatureFlying(gCreature, mshRewardCoin, costCard, costGold, fillStart);
		});
	}

	/// <summary>
	/// Swaps coin 0 to the creature's own coin material. Below level 13 the bar counts up from
	/// fillStart, and it shows the level-up look at once when totalCount already meets costCard. At
	/// level 13 or above the bar stays at fillStart.
	/// </summary>
	void RunCreatureFlying(GachaCreature gCreature, MeshRenderer mshRewardCoin, int costCard, int costGold, float fillStart)
	{
		mshRewardCoins[0].materials = mshRewardCoin.sharedMaterials;

		getCount.text = string.Format("x{0}",gCreature.getCount);

		goGold.SetActive(false);
		goGem.SetActive(false);
		goUpgradeBase.SetActive(true);

		txtDesc.text = string.Format("Level {0}",gCreature.level);
		txtCreatureName.text = string.Format("{0}",gCreature.title);
		upgradeCount.text = string.Format("{0}/{1}", gCreature.totalCount, costCard);

		activeProgress.gameObject.SetActive(true);
		activeProgress.fillAmount = fillStart;

		if(gCreature.level<13)
		{
			if(gCreature.totalCount < costCard)
			{
				goLevelUp.SetActive(false);
				goLevelUp_normal.SetActive(true);

				activeProgress.overrideSprite = Resources.Load<Image>("Prefabs/Sprites/UI/bar_upgrade_base").sprite;

				CountCreatureRewards(gCreature, costCard, costGold);
			}
			else
			{
				goLevelUp.SetActive(true);
				goLevelUp_normal.SetActive(false);

				activeProgress.overrideSprite = Resources.Load<Image>("Prefabs/Sprites/UI/bar_upgrade_active").sprite;

				CountCreatureRewards(gCreature, costCard, costGold);
			}		
		}

		txtRemainging.text = string.Format("x{0} Remaining", _gachaSteps.Count);

		LeanTween.scale(txtRemainging.gameObject, Vector3.one*1.3f, 0.1f).setEaseOutQuad().setOnComplete(()=>{
			LeanTween.scale(txtRemainging.gameObject, Vector3.one, 0.15f).setEaseInQuad().setOnComplete(()=>{

				StartCoroutine(RunReload(gCreature.name));
			});
		});
	}

	/// <summary>
	/// Coin 1 follows path 2. When its 0.6 s scale ends, the panel shows the gold reward and counts
	/// up to CurrentGold, and the remaining-count pulse then leads to RunReload.
	/// </summary>
	void RunOpenCoin()
	{
		Debug.Log("RunOpenCoin");

		mshRewardCoins[1].gameObject.SetActive(true);
		
		mshRewardCoins[1].transform.localPosition = mshRewardCoins[3].transform.localPosition;
		mshRewardCoins[1].transform.localRotation = mshRewardCoins[3].transform.localRotation;
		mshRewardCoins[1].transform.localScale = mshRewardCoins[3].transform.localScale;

		int nRewardCoin = AccountManager.CurrentUser.openGachaGold;

		_gstate = GachaState.Running;
		
		_objTweening = mshRewardCoins[1].gameObject;

		_playSpline = LeanTween.moveSpline(mshRewardCoins[1].gameObject, rewardPaths[2].GetVectors(), 0.6f).setEaseOutQuad();
		_playRotate = LeanTween.rotateAroundLocal(mshRewardCoins[1].gameObject, Vector3.forward, 1890f, 0.6f).setEaseOutQuad();

		_playScale = LeanTween.scale(mshRewardCoins[1].gameObject, Vector3.one*2, 0.6f).setOnComplete(()=>{

			Debug.LogFormat("++++++++++++++++++++++++++++ Gold Reward: {0}", nRewardCoin);
			
			getCount.text = string.Format("X{0}", nRewardCoin);
			txtCreatureName.text = string.Format("Gold");

			txtDesc.text = string.Format("Your gold:");

			goGold.SetActive(true);
			goGem.SetActive(false);

			goUpgradeBase.SetActive(true);
			goLevelUp_normal.SetActive(false);
			goLevelUp.SetActive(false);
			activeProgress.gameObject.SetActive(false);

			CountCurrencyRewards(AccountManager.CurrentUser.CurrentGold, nRewardCoin);

			txtRemainging.text = string.Format("x{0} Remaining", _gachaSteps.Count);

			LeanTween.scale(txtRemainging.gameObject, Vector3.one*1.3f, 0.1f).setEaseOutQuad().setOnComplete(()=>{
				LeanTween.scale(txtRemainging.gameObject, Vector3.one, 0.15f).setEaseInQuad().setOnComplete(()=>{
					StartCoroutine(RunReload(string.Empty));
				});
			});
		});
	}

	/// <summary>
	/// Same sequence as RunOpenCoin, using coin 2, the gem icon and the gem balance.
	/// </summary>
	void RunOpenGem()
	{
		Debug.Log("RunOpenGem");

		mshRewardCoins[2].gameObject.SetActive(true);
		
		mshRewardCoins[2].transform.localPosition = mshRewardCoins[3].transform.localPosition;
		mshRewardCoins[2].transform.localRotation = mshRewardCoins[3].transform.localRotation;
		mshRewardCoins[2].transform.localScale = mshRewardCoins[3].transform.localScale;

		int nRewardCoin = AccountManager.CurrentUser.openGachaGem;

		_gstate = GachaState.Running;
		
		_objTweening = mshRewardCoins[2].gameObject;

		_playSpline = LeanTween.moveSpline(mshRewardCoins[2].gameObject, rewardPaths[2].GetVectors(), 0.6f).setEaseOutQuad();
		_playRotate = LeanTween.rotateAroundLocal(mshRewardCoins[2].gameObject, Vector3.forward, 1890f, 0.6f).setEaseOutQuad();

		_playScale = LeanTween.scale(mshRewardCoins[2].gameObject, Vector3.one*2, 0.6f).setOnComplete(()=>{

			Debug.LogFormat("++++++++++++++++++++++++++++ Gem Reward: {0}", nRewardCoin);
			
			getCount.text = string.Format("X{0}", nRewardCoin);
			txtCreatureName.text = string.Format("Gem");

			txtDesc.text = string.Format("Your gem:");

			goGold.SetActive(false);
			goGem.SetActive(true);

			goLevelUp_normal.SetActive(false);
			goLevelUp.SetActive(false);

			goUpgradeBase.SetActive(true);
			activeProgress.gameObject.SetActive(false);

			CountCurrencyRewards(AccountManager.CurrentUser.CurrentGem, nRewardCoin);

			txtRemainging.text = string.Format("x{0} Remaining", _gachaSteps.Count);

			LeanTween.scale(txtRemainging.gameObject, Vector3.one*1.3f, 0.1f).setEaseOutQuad().setOnComplete(()=>{
				LeanTween.scale(txtRemainging.gameObject, Vector3.one, 0.15f).setEaseInQuad().setOnComplete(()=>{
					StartCoroutine(RunReload(string.Empty));
				});
			});
		});
	}

}
