/*
 * Fills one tier widget per PvPData entry, scrolls the content to the current tier and, when
 * opened through OpenNew, lights that tier's new effect. bOpenNew is set before opening and reset
 * on close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PvPPopup : BasePopup<PvPPopup>
{
	public UIPvPTier[] pvpTiers;

	public RectTransform rtContents;
    public float[] contentPos;

    public bool bOpenNew = false;
	public static void OpenNew(OnPopupClose callback = null)
	{
		_popup.bOpenNew = true;

		_popup.OpenPopup(callback);
	}

    protected override void OnOpen()
    {
        List<PvPData> pvpDatas = PvPData.GetAll();

        for (int i = 0; i < pvpTiers.Length; ++i)
        {
            // Widgets beyond the data count are left untouched.
            if (i >= pvpDatas.Count)
                break;

            PvPData pvpData = pvpDatas[i];

            pvpTiers[i].SetInfo(pvpData);

            if (pvpData == PvPData.Current)
            {
                // contentPos is indexed like pvpTiers, so it needs an entry for every tier that
                // can be current.
                rtContents.anchoredPosition = new Vector2(0, contentPos[i]);

                if (bOpenNew)
                {
                    pvpTiers[i].fxNewParticle.SetActive(true);
                }
                else
                {
                    pvpTiers[i].fxNewParticle.SetActive(false);
                }
            }
            else
            {
                pvpTiers[i].fxNewParticle.SetActive(false);
            }
        }
    }

    protected override void OnClose()
    {
        base.OnClose();

        // Reset so a later ordinary open shows no new effect.
        bOpenNew = false;
    }
}
