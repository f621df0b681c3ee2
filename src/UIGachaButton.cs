/*
 * Drives one chest slot button: it reads the user's chest for slotIndex, picks a
 * UIGachaButtonState, and sets the icon, label and interactivity to match. OnReload rebuilds all
 * of this from AccountManager. It runs on Awake and on every "ReloadGacha" event, so any slot can
 * refresh all slots by triggering that event. OnUpdate counts down an unlocking chest and, when
 * time runs out, ends the unlock and fires the event. A press opens an OPEN chest directly and
 * sends any other state to ChestInfoPopup.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public enum UIGachaButtonState
{
    EMPTY,              // No Chest
    EMPTY_AVAILABLE,    // Tap To Add (available)
    LOCKED,             // Collectable (available)
    UNCLOCKABLE,        // Can be unlock
    UNLOCKING,          // LOCKED : Remaining 2h 30m 56s (available)
    UNLOCKING_ENDED,    // loading...
    OPEN                // OPEN NOW : (available)
};

public class UIGachaButton : MonoBehaviour
{
    public int slotIndex;

    public AnimatedButton gachaButton;
    public Animator gachaAnim;
    public TextMeshProUGUI gachaRemain;
    public Image iconChest;
    public Image bgActive;
    public GameObject goEmptyBox;

    [Header("[ Prefab Star Gauge ]")]
    public GameObject prefabGaugeItem;

    private List<GameObject> _starItems = new List<GameObject>();

    /// <summary>
    /// When the unlock finishes: unlockedTime plus the chest's cooltime in seconds. OnUpdate
    /// compares it with DateTime.UtcNow.
    /// </summary>
    private DateTime _timeAvailable;
    /// <summary>
    /// Chest read from the current user on the last reload; null means the slot is empty.
    /// </summary>
    private UserChest _copiedUserChest;
    private UIGachaButtonState _state = UIGachaButtonState.EMPTY;

    void Awake()
    {
        // Subscribing before the first reload means reloads triggered by other slots also refresh
        // this one; OnDestroy removes the listener so the event no longer reaches a destroyed
        // button.
        UnityEventManager.StartListening("ReloadGacha", OnReload);
        OnReload();
    }

    void OnDestroy()
    {
        UnityEventManager.StopListening("ReloadGacha", OnReload);
    }

    void OnReload()
    {
        _copiedUserChest = AccountManager.CurrentUser.GetChest(slotIndex);
        if (_copiedUserChest == null)
        {
            SetEmpty();
        }
        else
        {
            goEmptyBox.SetActive(false);

            Image box = CachedResources.Load<Image>(_copiedUserChest.cData.icon);
            if (box != null) iconChest.overrideSprite = box.sprite;

            _timeAvailable = _copiedUserChest.unlockedTime.AddSeconds(_copiedUserChest.cData.cooltime);

            iconChest.enabled = true;
            bgActive.enabled = false;
            gachaRemain.gameObject.SetActive(false);

            // A chest not yet unlocking is collectable; one that is unlocking is OPEN when
            // available and counting down otherwise.
            if (!_copiedUserChest.unlocking) {
                SetCollectable ();
            }
            else if (_copiedUserChest.available)
            {
                SetOpen();
            }
            else
            {
                SetUnlocked();
            }
        }
    }

    public void OnUpdate()
    {
        if (_state != UIGachaButtonState.UNLOCKING)
            return;

        // Whole seconds left. Above an hour the text shows hours and minutes (7530 s gives "2h
        // 05m"), above a minute it shows minutes and seconds (90 s gives "1m 30s"), and below that
        // plain seconds.
        int remainSec = (int)(_timeAvailable - DateTime.UtcNow).TotalSeconds;

        if (remainSec > 3600)
        {
            gachaRemain.text = string.Format("<size=40>Remaining:</size>\n<size=35>{0}h {1:D2}m</size>", (_timeAvailable - DateTime.UtcNow).Hours, (_timeAvailable - DateTime.UtcNow).Minutes);
            gachaRemain.color = Color.white;
        }
        else if (remainSec > 60)
        {
            gachaRemain.text = string.Format("<size=40>Remaining:</size>\n<size=35>{0}m {1:D2}s</size>", (_timeAvailable - DateTime.UtcNow).Minutes, (_timeAvailable - DateTime.UtcNow).Seconds);
            gachaRemain.color = Color.white;
        }
        else if (remainSec > 0 && remainSec <= 60)
        {
            gachaRemain.text = string.Format("<size=40>Remaining:</size>\n<size=35>{0}s</size>", (int)(_timeAvailable - DateTime.UtcNow).TotalSeconds);
            gachaRemain.color = Color.white;
        }
        else
        {
            // Time is up: mark the unlock ended and reload every slot, which moves this one out of
            // UNLOCKING.
            AccountManager.CurrentUser.UnlockEndChest(slotIndex);
            UnityEventManager.TriggerEvent("ReloadGacha");
        }
    }

    void SetEmpty()
    {
        UnAvailable();

        gachaRemain.text = string.Empty;
        iconChest.enabled = false;
        bgActive.enabled = false;
        goEmptyBox.SetActive(true);

        this._state = UIGachaButtonState.EMPTY;
    }

    void SetCollectable ()
    {
        // While another chest is unlocking, this one can only be opened early for gems. The price
        // is the cooltime in minutes divided by ten, rounded up: 1000 s is 16.7 min, giving 1.67,
        // so 2 gems.
        if (AccountManager.CurrentUser.HasCurrentUnlocking)
        {
            gachaButton.interactable = true;

            _state = UIGachaButtonState.LOCKED;

            int cost = Mathf.CeilToInt(_copiedUserChest.cData.cooltime / 60f / 10f);
            // Red text marks a price above the current gem count.
            if (cost > AccountManager.CurrentUser.CurrentGem)
            {
                gachaRemain.color = Color.red;
            }
            else
            {
                gachaRemain.color = Color.white;
            }
            gachaRemain.text = string.Format("<color=#04FF6DFF><size=40>Open Now</size></color>\n<size=60>{0}<sprite name=\"gem\"></size>", cost);
        }
        else
        {
            // With nothing unlocking, the slot offers to start its own unlock.
            gachaButton.interactable = true;
            gachaRemain.text = "Tap to\nUnlock";
            gachaRemain.color = Color.white;

            _state = UIGachaButtonState.UNCLOCKABLE;
        }
        gachaRemain.gameObject.SetActive(true);
    }

    void SetUnlocked()
    {
        // Recomputes the same end time as OnReload; the countdown text is written by OnUpdate, not
        // here.
        _timeAvailable = _copiedUserChest.unlockedTime.AddSeconds(_copiedUserChest.cData.cooltime);
        gachaButton.interactable = true;

        gachaRemain.gameObject.SetActive(true);

        _state = UIGachaButtonState.UNLOCKING;
    }

    void SetOpen()
    {
        Available();

        _state = UIGachaButtonState.OPEN;
    }

    void Available()
    {
        bgActive.enabled = true;
        gachaButton.interactable = true;
        gachaRemain.text = "<size=35>OPEN NOW</size>";
        gachaRemain.gameObject.SetActive(true);
    }

    /// <summary>
    /// Disables the button but keeps the label object shown; SetEmpty clears its text.
    /// </summary>
    void UnAvailable()
    {
        gachaButton.interactable = false;
        gachaRemain.gameObject.SetActive(true);
    }

    public void OnGachaPressed()
    {
        // Only an OPEN chest is opened from here. The callback empties the slot and reloads it,
        // and a failed open leaves the state unchanged.
        if (_state == UIGachaButtonState.OPEN)
        {
            UserChest uc = AccountManager.CurrentUser.GetChest(slotIndex);

            AccountManager.CurrentUser.OpenSlotChest(uc.cData.name, slotIndex, 0, (bool success) => {
                if (success)
                {
                    _state = UIGachaButtonState.EMPTY;
                    OnReload();
                }
            });
        }
        else {
            // Every other state, EMPTY included, goes to the info popup with the slot and state.
            ChestInfoPopup.Open (slotIndex, _state);
        }
    }
}
