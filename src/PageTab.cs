/*
 * Keeps one lobby tab's visuals in step with its state. OnUpdate shows a badge count for tab 1
 * from UICreatures and tab 3 from UIQuests; other tabs are left alone. OnTabPressed swaps the
 * selected and normal objects. When the tab's Toggle is on, it also fires the "PageScroll" int
 * event with tabIndex and plays a width tween on the highlight.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PageTab : MonoBehaviour
{
    public int tabIndex;
    public RectTransform rtSelectedBg;

    public GameObject goSelected;
    public GameObject goNormal;

    public GameObject goBadge;
    public TMPro.TextMeshProUGUI badgeCount;

    private Toggle _toggle;

    void Start()
    {
        _toggle = GetComponent<Toggle>();
    }

    public void OnUpdate()
    {
        // Tab 1 reads the creature badge count and tab 3 reads the quest badge count; a count of 0
        // or less hides the badge.
        if (tabIndex == 1)
        {
            if (UICreatures.BadgeCount > 0)
            {
                goBadge.SetActive(true);
                badgeCount.text = UICreatures.BadgeCount.ToString();
            }
            else
            {
                goBadge.SetActive(false);
            }
        }
        else if (tabIndex == 3)
        {
            if (UIQuests.BadgeCount > 0)
            {
                goBadge.SetActive(true);
                badgeCount.text = UIQuests.BadgeCount.ToString();
            }
            else
            {
                goBadge.SetActive(false);
            }
        }
    }

    public void OnTabPressed()
    {
        // _toggle is only set in Start, so a press before Start, or on an object without a Toggle,
        // takes the deselected branch.
        if (_toggle != null && _toggle.isOn)
        {
            UnityEventManager.TriggerIntEvent("PageScroll", tabIndex);
            goSelected.SetActive(true);
            goNormal.SetActive(false);
            // The highlight is reset to 150 wide before the tween, so every selection replays the
            // growth from 150 to 250 over 0.5 s.
            rtSelectedBg.sizeDelta = new Vector2(150, 150);
            rtSelectedBg.DOSizeDelta(new Vector2(250, 150), 0.5f);
        }
        else
        {
            goNormal.SetActive(true);
            goSelected.SetActive(false);
        }
    }
}
