/*
 * Shows one objective counter with two counts: a real count that PreCollect lowers at once and
 * that IsCompleted reads, and a visual count that Collect lowers later to update the text and show
 * the completed marker.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UICollection : MonoBehaviour
{
    public Image icon;
    public TextMeshProUGUI count;

    public GameObject goCompleted;

    public OBJECTIVE_TYPE objType;

    public ITEM_TYPE itemType;

    public int color;

    private int _nRealCount;
    private int _nVisualCount;

    public bool IsCompleted
    {
        // Reads the real count, so an objective can count as complete while the text still shows
        // items left.
        get { return _nRealCount <= 0; }
    }

    public void SetInfo(OBJECTIVE_TYPE type, ITEM_TYPE item, int nColor, int nCount)
    {
        objType = type;
        itemType = item;
        color = nColor;

        _nRealCount = nCount;
        _nVisualCount = nCount;
        count.text = nCount.ToString();
    }

    /// <summary>
    /// Lowers only the real count; the shown number waits for a matching Collect call.
    /// </summary>
    public void PreCollect()
    {
        _nRealCount--;
    }



    public GameObject particle;
    public Image unblighted;

    public void updateObjectiveDamage(int damage)
    {
        _nRealCount -= damage;
        _nVisualCount -= damage;

        count.text = _nVisualCount.ToString();
        if (_nVisualCount <= 0)
        {
            count.gameObject.SetActive(false);
            goCompleted.SetActive(true);
        }
    }

    public void Collect()
    {
        _nVisualCount--;
        count.text = _nVisualCount.ToString();
        if (_nVisualCount <= 0)
        {
            count.gameObject.SetActive(false);
            goCompleted.SetActive(true);
        }

    }
}
