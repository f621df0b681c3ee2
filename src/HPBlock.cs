/*
 * A block whose HP_TYPE selects a sprite from HPData prefabs through CachedResources. Explode
 * stores an item and a next type, then raises both to sorting order 1. Normal lowers them again
 * and shows the stored next type's sprite, so it relies on an earlier Explode; before one, _next
 * holds HP_TYPE's default. Without a SpriteRenderer, only the fields change.
 */
using UnityEngine;

public class HPBlock : MonoBehaviour {

	public HP_TYPE type;

	Animator _animator;
	SpriteRenderer _renderer;

	Item	_item;
	HP_TYPE _next;	
	bool	_bOpponent;

	#region properties

	public Sprite CurrentSprite {
		get{
			return _renderer.sprite;
		}
	}

	#endregion

	#region Unity functions /////////////////////////

	void Awake()
	{
		_renderer = GetComponent<SpriteRenderer>();

		UnityEventManager.StartListening("HPBlockExplode", OnOtherHPBlockExplode);
	}

	void OnDestroy()
	{
		UnityEventManager.StopListening("HPBlockExplode", OnOtherHPBlockExplode);
	}

	#endregion

	#region public functions
	
	public void SetType(HP_TYPE t, bool isOpponent)
	{
		type = t;
		_bOpponent = isOpponent;

		if(_renderer != null)
		{
			GameObject go = CachedResources.Load<GameObject>(HPData.GetPrefab(type));			
			_renderer.sprite = go.GetComponent<SpriteRenderer>().sprite;
		}
	}

	/// <summary>
	/// Records HP_1 as the type while showing the attack sprite for attType.
	/// </summary>
	public void SetAttackType(bool isOpponent, ATTACK_TYPE attType)
	{
		type = HP_TYPE.HP_1;
		_bOpponent = isOpponent;

		if(_renderer != null)
		{
			SpriteRenderer sr = CachedResources.Load<SpriteRenderer>(HPData.GetAttackPrefab(attType));			
			_renderer.sprite = sr.sprite;
		}
	}

	public void Explode(Item item, HP_TYPE next)
	{
		_item = item;
		_next = next;

		if(_renderer != null)
		{
			_renderer.sortingOrder = 1;
			item.SetSortingOrder(1);	
		}
	}

	public void Normal()
	{
		if(_renderer !=null)
		{
			_renderer.sortingOrder = 0;
			GameObject go = CachedResources.Load<GameObject>(HPData.GetPrefab(_next));			
			_renderer.sprite = go.GetComponent<SpriteRenderer>().sprite;
		}

		if(_item!=null)
		{
			_item.SetSortingOrder(0);
		}
	}

	/// <summary>
	/// Reactivates a hidden block. An active one moves its type up one, stopping at HP_4, and keeps
	/// its sprite.
	/// </summary>
	public void Bounce()
	{
		if(!gameObject.activeInHierarchy)
		{			
			gameObject.SetActive(true);
		}
		else
		{
			//next hp
			if(type<HP_TYPE.HP_4)
				type = type+1;
		}
	}

	public void SetHurry()
	{		
	}

	#endregion

	#region Interface Callback functions

	#endregion

	#region Local functions

	void OnOtherHPBlockExplode()
	{
		if(_bOpponent)
		{
			return;
		}
	}

	#endregion
}
