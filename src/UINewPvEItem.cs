/*
 * Keeps the PvEData it shows and passes it, with true, to SelectPvEPopup when pressed.
 */
using UnityEngine;
using TMPro;

public class UINewPvEItem : MonoBehaviour
{
    public TextMeshProUGUI title;

    private PvEData _pveData;

    public void SetPVE(PvEData pData)
    {
        _pveData = pData;
        title.text = pData.Title;
    }

    public void OnPressed()
    {
        SelectPvEPopup.Open(_pveData, true);
    }
}
