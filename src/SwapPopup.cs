/*
 * Confirmation dialog showing two of the user's creatures side by side before a swap. Open stores
 * an optional confirm callback and fills both sides. OK reports true, performs the swap and
 * reloads the lobby views; Cancel reports false. Both paths close the dialog, which also resets
 * the lobby's pending swap actions.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwapPopup : BasePopup<SwapPopup> {
	public Image fromCreature;
	public Image fromGem;
	public Text fromLevel;
    public Text fromName;
	public Image toCreature;
	public Image toGem;
	public Text toLevel;
    public Text toName;

    private string _fromCreatureName;
    private string _toCreatureName;
	
	/// <summary>
	/// OpenPopup stores the callback before ReloadInfo records the names that OnOkPressed later
	/// swaps.
	/// </summary>
	public static void Open(string fromCreatureName, string toCreatureName, OnPopupConfirm cb = null) {
		if (_popup != null) {
            _popup.OpenPopup(null, cb);
			_popup.ReloadInfo(fromCreatureName, toCreatureName);

		}
	}
	
	/// <summary>
	/// Names are stored even when lookup fails, so OK still passes them to SwapCreature while the
	/// missing side keeps its old content.
	/// </summary>
	private void ReloadInfo(string from, string to) {
		_fromCreatureName = from;
		_toCreatureName = to;
				
		UserCreature fromCreature = AccountManager.CurrentUser.GetCreature(_fromCreatureName);
		if (fromCreature != null) {
			SpriteRenderer src = Resources.Load<SpriteRenderer>(fromCreature.cData.icon);
			this.fromCreature.overrideSprite = src.sprite;			
			
			Sprite newSprite = Configure.DataToSprite(fromCreature.cData.type);
			if (newSprite != null)
				fromGem.overrideSprite = newSprite;
				
			this.fromLevel.text = fromCreature.level.ToString();	
            this.fromName.text = fromCreature.Title;
		}
		
		UserCreature toCreature = AccountManager.CurrentUser.GetCreature(_toCreatureName);
		if (toCreature != null) {
			SpriteRenderer src = Resources.Load<SpriteRenderer>(toCreature.cData.icon);
			this.toCreature.overrideSprite = src.sprite;			
			
			Sprite newSprite = Configure.DataToSprite(toCreature.cData.type);
			if (newSprite != null)
				toGem.overrideSprite = newSprite;
				
			this.toLevel.text = toCreature.level.ToString();	
            this.toName.text = toCreature.Title;
		}	
	}

    /// <summary>
    /// Both buttons close through here, so the lobby's swap actions are reset whether the user
    /// confirmed or cancelled.
    /// </summary>
    protected override void ClosePopup() {
        base.ClosePopup();    	

    	LobbyStage.Instance.ResetSwapActions();
    }
	
    /// <summary>
    /// The callback runs before SwapCreature, so it sees the creatures in their pre-swap state.
    /// </summary>
    public void OnOkPressed() {	    	
        if (_confirmCallback != null)
            _confirmCallback(true);

        AccountManager.CurrentUser.SwapCreature(_fromCreatureName, _toCreatureName);

        if (UIMyTeam.Instance != null)
            UIMyTeam.Instance.Reload();

        if (UICreatures.Instance != null)
            UICreatures.Instance.Reload();

        if (LobbyStage.Instance != null)
            LobbyStage.Instance.Reload();

        ClosePopup();		
    }
	
    public void OnCancelPressed() {
        if (_confirmCallback != null)
            _confirmCallback(false);

        ClosePopup();			
    }
}
