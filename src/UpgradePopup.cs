/*
 * Showroom popup for a creature. After an upgrade it plays a sequence; otherwise it shows the
 * creature with its description and lets the user browse the unlocked creatures. With a non-empty
 * change list, the progress bar drains and the card count counts down over one second; then the
 * model celebrates, the level shows one higher, and RunChanges pops in each change item before the
 * XP panel. Swipe and next/previous wrap around the unlocked list and rebuild the 3D model through
 * ReloadCreature. Opening switches the background to the showroom and closing restores the current
 * map's background.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using TMPro;


public class UpgradePopup : BasePopup<UpgradePopup> {
    [Header("[ 3D Creature Dock ]")]
    public GameObject goCreature;
    public GameObject goCreatureFrom;
    
    [Header("[ Qty & Lv]")]
    public GameObject goStatBacking;
    public GameObject goProgressBase;
    public GameObject goXP;
    public Image activeProgress;
    public Image creature;
    public Animator levelUpAnimator;
    public TextMeshProUGUI count;
    public TextMeshProUGUI level;
    public Image affinity;
    
    [Header("[ Upgrade Changes ]")]
	public GameObject goChangeDock;
    private List<GameObject> _objChanges = new List<GameObject>();

    [Header("[ Description ]")]
	public GameObject goDesc;
    public TextMeshProUGUI descText;
    public TextMeshProUGUI swipeStatus;

    [Header("[ Info ]")] 
    public GameObject goBanner;
    public TextMeshProUGUI title;
    public GameObject goSwipe;
    public GameObject goClose;
    public GameObject goNext;
    public GameObject goPrev;
	
    /// <summary>
    /// Model instantiated under goCreature, destroyed and replaced by each ReloadCreature.
    /// </summary>
    private GameObject _goModel;
	private List<ChangeItem> _upgradeChanges;

    private List<UserCreature> _unlockedCreatures = new List<UserCreature>();
	/// <summary>
	/// Index into _unlockedCreatures of the creature on display.
	/// </summary>
	private int _swipeCounter;	
    /// <summary>
    /// Wait before each change item and the XP panel; OnTabPressed sets it to 0 to skip the
    /// remaining waits.
    /// </summary>
    private float _animationDelay = 0.3f;
    private Vector2 _dragDelta = Vector2.zero;
    /// <summary>
    /// Set from the start of the upgrade sequence until RunChanges ends; while set, a tap hurries
    /// the sequence instead of closing.
    /// </summary>
    private bool _bChangePlaying;

    public static void Open(UserCreature uCreature, List<ChangeItem> upgradeChanges, OnPopupClose cb = null) {
        if (_popup != null) {
            _popup.OpenPopup(cb);
            _popup.ReloadInfo(uCreature, upgradeChanges);
        }
    }

    /// <summary>
    /// Only false has an effect, cancelling the background button; true is ignored.
    /// </summary>
    public static bool Interactable {
        set {
            if (_popup == null)
                return;
                
            if (value == false) {
                _popup.goPopupBG.GetComponent<UnAnimatedButton>().Cancel();
            }
        }
    }
	
	/// <summary>
	/// A null creature or creature data returns after the background change and the model is
	/// destroyed, leaving earlier change items in place.
	/// </summary>
	private void ReloadInfo(UserCreature uCreature, List<ChangeItem> upgradeChanges) {
        UnityEventManager.TriggerStringEvent("ChangeBackground", "showroom");
        if (_goModel != null)
            GameObject.Destroy(_goModel);

        if (uCreature == null)
            return;

        if (uCreature.cData == null)
            return;
			
		foreach (GameObject obj in _objChanges) {
			GameObject.Destroy(obj);
		}
		_objChanges.Clear();	
			
		_upgradeChanges = upgradeChanges;	
		CreatureData cData = uCreature.cData;
		
		_swipeCounter = 0;

		// If the creature is not found by == in the unlocked list, browsing starts from index 0.
		_unlockedCreatures = AccountManager.CurrentUser.GetUnlockedCreatures();
		for (int i = 0; i < _unlockedCreatures.Count; i++) {
			if (uCreature == _unlockedCreatures[i]) {
				_swipeCounter = i;
				break;
			}
		}		
        
		if (_upgradeChanges.Count > 0) {			
            goDesc.SetActive(false);            
            goStatBacking.SetActive(true);
            goBanner.SetActive(true);
			goXP.SetActive(false);
            goSwipe.SetActive(false);
            goNext.SetActive(false);
            goPrev.SetActive(false);
            goClose.SetActive(false);
            goCreature.transform.localPosition = new Vector3(0f, -777, goCreature.transform.localPosition.z);			
            
			SpriteRenderer src = Resources.Load<SpriteRenderer>(cData.icon);
			creature.sprite = src.sprite;
            goProgressBase.SetActive(true);

		
            int start = uCreature.count;
            activeProgress.fillAmount = 1f;
            
            _bChangePlaying = true;
            _animationDelay = 0.3f;
            // When the one-second drain ends, the model that ReloadCreature built at the end of
            // this method celebrates, and the level label is overwritten with level + 1.
            activeProgress.DOFillAmount(0f, 1f).OnComplete(() => {
                StartCoroutine("RunChanges");
                _goModel.GetComponent<Animator>().SetTrigger("Celebration");
                level.text = (uCreature.level + 1).ToString();
            });

            int next = UpgradeData.GetNextCostCard(uCreature.level + 1);
            // Counts the label from the current card count down to 0 over 1 s, then shows 0
            // against the cost for the next level.
            StartCoroutine(RunAmount(start, 0, next, 1f));
        } else {
            goBanner.SetActive(true);  
            goProgressBase.SetActive(false);        
			goStatBacking.SetActive(false);

			goXP.SetActive(false);
			goDesc.SetActive(true);
			
            // Navigation buttons appear only for a creature past level 1 or holding cards; goSwipe
            // stays hidden in both cases.
            if (uCreature.level > 1 || uCreature.count > 0) {
                goSwipe.SetActive(false);
                goNext.SetActive(true);
                goPrev.SetActive(true);
                goClose.SetActive(true);
            } else {
                goSwipe.SetActive(false);
                goNext.SetActive(false);
                goClose.SetActive(false);
                goPrev.SetActive(false);
            }

			goCreature.transform.localPosition = new Vector3(0f, -400, goCreature.transform.localPosition.z);
        }
        
		ReloadCreature(uCreature);
	}

	/// <summary>
	/// Rebuilds labels, type sprite and 3D model for one creature; swipe and next/previous only
	/// move _swipeCounter and call this.
	/// </summary>
	private void ReloadCreature(UserCreature uCreature) {
        if (_goModel != null)
            GameObject.Destroy(_goModel);	

        title.text = uCreature.cData.Title;
        descText.text = uCreature.cData.Desc;
        level.text = uCreature.cData.level.ToString();

        Sprite newSprite = Configure.DataToSprite(uCreature.cData.type);
        if (newSprite != null) {
            affinity.overrideSprite = newSprite;
        }
        
        _goModel = Util.AddChild(goCreature, Resources.Load(uCreature.cData.model) as GameObject);
        _goModel.transform.localPosition = Vector3.zero;		
		BoxCollider collider = _goModel.GetComponentInChildren<BoxCollider>();
		if (collider != null) {
            collider.enabled = true;           
			// Scales each axis to 70%, so a 2×2×2 box becomes 1.4×1.4×1.4.
			collider.size = collider.size * 0.7f;
		}
        
		Rotate3D rotate = _goModel.GetComponentInChildren<Rotate3D>();
		if (rotate != null) {
			rotate.interactable = true;
		}

		// Layer 0 is Unity's Default layer.
		NGUITools.SetChildLayer(_goModel.transform, 0);
        _goModel.GetComponent<Animator>().Play("Idle");
        
		CreatureShadow shadow = _goModel.GetComponent<CreatureShadow>();
        if (shadow != null)
            shadow.activated = false;

		_goModel.transform.RotateAround(goCreature.transform.position, Vector3.up, -28f);

        // The index is zero-based, so the first of 12 creatures reads (0/12).
        swipeStatus.text = string.Format("({0}/{1})", _swipeCounter, _unlockedCreatures.Count);
    }
	
	/// <summary>
	/// During the sequence a tap zeroes _animationDelay so RunChanges adds the remaining items
	/// without waiting; once it ends, a tap closes.
	/// </summary>
	public void OnTabPressed() {
		if (_bChangePlaying == true) {
			_animationDelay = 0f;
		} else {
			ClosePopup();
		}
	}

    protected override void OnClose() {
        base.OnClose();
        UnityEventManager.TriggerStringEvent("ChangeBackground", PvEMapData.Current.map);
		// _upgradeChanges is the list passed to Open, so the caller's list is emptied here.
		_popup._upgradeChanges.Clear();
    }
	
	/// <summary>
	/// Each change item is added to goChangeDock after _animationDelay and scaled from 0 to 1 with
	/// an elastic ease; the XP panel then pops in the same way and the sequence flag clears.
	/// </summary>
	private IEnumerator RunChanges() {
        _bChangePlaying = true;
        Debug.Log("Turning off Desc");
        goDesc.SetActive(false);
        for (int i = 0; i < _upgradeChanges.Count; i++) {
            yield return new WaitForSeconds(_animationDelay);

            GameObject goChange = Util.AddChild(goChangeDock, Resources.Load("Prefabs/UI/List/UpgradeChangeItem") as GameObject);
            UIUpgradeChangeItem change = goChange.GetComponent<UIUpgradeChangeItem>();
            change.SetInfo(_upgradeChanges[i]);

            _objChanges.Add(goChange);
            _objChanges[_objChanges.Count - 1].transform.localScale = Vector3.zero;
            LeanTween.scale(_objChanges[_objChanges.Count - 1], Vector3.one, 0.3f).setEaseOutElastic();
        }
    
        yield return new WaitForSeconds(_animationDelay);
        goXP.transform.localScale = Vector3.zero;      
        goXP.SetActive(true);
        LeanTween.scale(goXP, Vector3.one, 0.3f).setEaseOutElastic();

		_bChangePlaying = false;
	}

    /// <summary>
    /// i advances by deltaTime / duration each frame. With start 10, end 0 and duration 1, i is 0.5
    /// halfway and the label reads 5/10. Lerp clamps i to 1, so the last frame shows the end value.
    /// After a 0.2 s pause the label switches to end/next.
    /// </summary>
    private IEnumerator RunAmount(int start, int end, int next, float duration) {
        float diff = (float)end - (float)start;
        float i = 0;
        float step = 1.0f / duration;
        float startTime = Time.realtimeSinceStartup;
        while (i <= 1.0f) {
            i += step * Time.deltaTime;

            float currentDiff = Mathf.Lerp(0f, diff, i);
            float currentValue = start + currentDiff;

            count.text = string.Format("{0}/{1}", Mathf.CeilToInt(currentValue), start);
            yield return new WaitForEndOfFrame();
        }

        Debug.LogFormat("Duration={0:#.##}", Time.realtimeSinceStartup - startTime);
        yield return new WaitForSeconds(0.2f);
        
        count.text = string.Format("{0}/{1}", end, next);
    }
		
    public void OnDragPointerDown(Vector3 vPos) {
        _dragDelta = Vector2.zero;
    }

    public void OnDrag(Vector2 vDelta) {
        _dragDelta = vDelta;
    }

    /// <summary>
    /// Any non-zero last drag delta advances to the next creature whatever its direction; a press
    /// without a drag does nothing.
    /// </summary>
    public void OnDragPointerUp() {
        if (_dragDelta == Vector2.zero)
            return;
		
		_swipeCounter++;
		if (_swipeCounter >= _unlockedCreatures.Count)
			_swipeCounter = 0;

		ReloadCreature(_unlockedCreatures[_swipeCounter]);
    }

    /// <summary>
    /// Wraps from the last index back to 0.
    /// </summary>
    public void OnNextPressed() {
		_swipeCounter++;
		if (_swipeCounter >= _unlockedCreatures.Count)
			_swipeCounter = 0;

		ReloadCreature(_unlockedCreatures[_swipeCounter]);
	}

	/// <summary>
	/// Wraps from 0 to the last index.
	/// </summary>
	public void OnPrevPressed() {
		_swipeCounter--;
		if (_swipeCounter < 0)
			_swipeCounter = _unlockedCreatures.Count - 1;

		ReloadCreature(_unlockedCreatures[_swipeCounter]);
	}
}
