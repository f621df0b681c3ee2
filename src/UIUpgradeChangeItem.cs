/*
 * Fills one upgrade-change row from a ChangeItem: loads icon sprites by name, shows or hides the
 * background and charge sections, and writes the before and after values. A gem type swaps the
 * upgrade icon for the charge icon.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIUpgradeChangeItem : MonoBehaviour
{
	public Image upgradeType;

	public Image iconBg;

	public Image chargeGemType;

	public TextMeshProUGUI prevValue;

	public TextMeshProUGUI newValue;

	public GameObject goCharge;

	public GameObject goIconBg;

	private void ReloadInfo()
	{
		if (chargeGemType == null)
		{
			goCharge.SetActive(false);
		}
		else
		{
			goCharge.SetActive(true);
		}
	}

	public void SetInfo(ChangeItem item)
	{
		Debug.Log("ITEM :" + item);
		Debug.Log("Icon Type :" + item.iconName);
		// The named resource is loaded as an Image, and only its sprite is used as the override.
		upgradeType.overrideSprite = CachedResources.Load<Image>(item.iconName).sprite;
		// A null background name hides the background object without loading anything.
		if (item.iconBg != null)
		{
			Debug.Log(item.iconBg);
			iconBg.overrideSprite = CachedResources.Load<Image>(item.iconBg).sprite;
			goIconBg.SetActive(true);
		}
		else
		{
			goIconBg.SetActive(false);
		}
		if (item.gemType != null)
		{
			chargeGemType.overrideSprite = Configure.DataToSprite(item.gemType);
			goCharge.SetActive(true);
			upgradeType.enabled = false;
		}
		else
		{
			goCharge.SetActive(false);
			upgradeType.enabled = true;
		}
		prevValue.text = item.prevValue;
		newValue.text = item.newValue;
	}
}
