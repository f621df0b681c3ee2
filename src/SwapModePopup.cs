/*
 * Slide-in lobby panel for picking a creature to equip in place of another. Open fills it with the
 * source creature's icon, type sprite and level. Swap and SwapInTeams apply the exchange on the
 * current user, reload whichever team, storage and lobby views exist, and close the panel. Opening
 * scrolls the creature list up; closing resets team and item selection and hides the team arrows.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using TMPro;

//Swap 모드 UI 관리
public class SwapModePopup : BasePopup<SwapModePopup> {
	public Image fromCreature;
	public Image fromGem;
	public TextMeshProUGUI fromLevel;
	public TextMeshProUGUI alert;
    
    private RectTransform _rect;   
    
	public static void Open(string fromCreatureName) {
		if (_popup == null)
            return;
        
		_popup.ReloadInfo(fromCreatureName);		        
		_popup.OpenPopup();
	}
		
	/// <summary>
	/// The panel is opened first if needed, because ClosePopup returns early while closed. When
	/// SwapCreature returns false nothing is reloaded and the panel stays open with the alert.
	/// </summary>
	public static void Swap(string fromCreatureName, string toCreatureName) {
		if (_popup == null)
            return;
        
		if (IsOpen == false)
			_popup.OpenPopup();
			
		bool changed = AccountManager.CurrentUser.SwapCreature(fromCreatureName, toCreatureName);
		if (changed == true) {
			if (UIMyTeam.Instance != null)
				UIMyTeam.Instance.Reload();
				
			if (UICreatures.Instance != null)
				UICreatures.Instance.Reload();
								
			if (LobbyStage.Instance != null) 				
				LobbyStage.Instance.Reload();
			
			_popup.ClosePopup();		
		}
		else //바뀐게 없으면 경고창 표시 후 닫음.
			_popup.ShowAlert("You selected already equipped creature.");
	}
	
	/// <summary>
	/// Unlike Swap, no result is checked here: views reload and the panel closes on every call.
	/// </summary>
	public static void SwapInTeams(string fromCreatureName, string toCreatureName) {
		if (_popup == null)
            return;
        
		if (IsOpen == false)
			_popup.OpenPopup();
			
		AccountManager.CurrentUser.SwapCreatureInTeams(fromCreatureName, toCreatureName);

		if (UIMyTeam.Instance != null)
			UIMyTeam.Instance.Reload();
			
		if (UICreatures.Instance != null)
			UICreatures.Instance.Reload();
								
		if (LobbyStage.Instance != null) 				
			LobbyStage.Instance.Reload();
		
		_popup.ClosePopup();	
	}
	
	/// <summary>
	/// An unknown name changes nothing, so the fields keep the previous creature's values.
	/// </summary>
	private void ReloadInfo(string creature) {
		UserCreature uCreature = AccountManager.CurrentUser.GetCreature(creature);
		if (uCreature != null) {
			SpriteRenderer src = Resources.Load<SpriteRenderer>(uCreature.cData.icon);
			fromCreature.overrideSprite = src.sprite;			
			
			Sprite newSprite = Configure.DataToSprite(uCreature.cData.type);
			if (newSprite != null)
				fromGem.overrideSprite = newSprite;
				
			fromLevel.text = uCreature.level.ToString();		
		}	
	}
	
	private void ShowAlert(string msg) {		
		alert.text = msg;
		alert.enabled = true;
		
		// Kills the last alert's fade, whose completion would hide this one, then resets alpha to
		// fully opaque at once, so a repeated alert fades from 1 again.
		alert.DOKill();
		alert.DOFade(1f, 0f);
		alert.DOFade(0f, 1.5f).OnComplete(() => alert.enabled = false);
	}

	protected override void Init() {
		base.Init();
		
		_rect = goPopup.GetComponent<RectTransform>();
	}
	
	protected override void OpenPopup(OnPopupClose close = null, OnPopupConfirm confirm = null) {
		base.OpenPopup(close, confirm);	
		
		// A zero-length tween snaps the panel 300 units up, then it slides to 0 over 0.5 s;
		// ClosePopup slides it back to 300.
		_rect.DOAnchorPosY(300f, 0f, false);	
		if (_rect != null)
			_rect.DOAnchorPosY(0f, 0.5f, false);
	}
	
	/// <summary>
	/// The IsOpen guard keeps a repeated close from rerunning the base close and the slide.
	/// </summary>
	protected override void ClosePopup() {
		if (IsOpen == false)
			return;
			
		base.ClosePopup();
		
		if (_rect != null)
			_rect.DOAnchorPosY(300f, 0.5f, false);
	}
	
	protected override void OnOpen() {		
		//창고에서 한마리 선택해서 장착하게, 방향을 상단으로 보여줌.
		if (UICreatures.Instance != null)
			UICreatures.Instance.ScrollUp();
	}

	/// <summary>
	/// Hides the selected slot's buttons before clearing both static selections, so the next open
	/// starts with nothing selected.
	/// </summary>
	protected override void OnClose() {
		if (UITeamScroll.Instance != null)
			UITeamScroll.Instance.MoveTeamSection();

		if (UICreatures.Instance != null)
			UICreatures.Instance.ScrollDown();
		
		UITeamSlot slot = UITeamSlot.Selected;
		if (slot != null)
			slot.goButtons.SetActive(false);
		
		UITeamSlot.Selected = null;
    	UICreatureItem.Selected = null;
    	
    	UITeamScroll.Instance.goArrows.SetActive(false);
	}
}
