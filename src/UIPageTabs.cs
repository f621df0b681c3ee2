/*
 * Scene singleton holding the page tab array, with no behaviour of its own.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPageTabs : SceneSingleton<UIPageTabs>
{
    public PageTab[] pageTabs;

    public UIPageTabs()
    {
    }
}
