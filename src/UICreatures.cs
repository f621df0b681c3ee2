using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The creature list of the team page: one UICreatureItem row per unlocked creature. BadgeCount is
/// the number of new creatures, shown on the team tab.
/// </summary>
public class UICreatures : SceneSingleton<UICreatures>
{
    public static int BadgeCount;

    public GameObject goContent;
    public GameObject prefabItem;
    public RectTransform rtList;
    public float scrollUpY = 300f;

    private List<UICreatureItem> _items = new List<UICreatureItem>();

    void Start()
    {
        Reload();
    }

    public override void Reload()
    {
        foreach (UICreatureItem item in _items)
            Destroy(item.gameObject);
        _items.Clear();

        List<UserCreature> creatures = AccountManager.CurrentUser.GetUnlockedCreatures();
        for (int i = 0; i < creatures.Count; ++i)
        {
            UICreatureItem item = Util.AddChild(goContent, prefabItem).GetComponent<UICreatureItem>();
            item.index = i;
            _items.Add(item);
        }
        ReloadInfo(false);
    }

    /// <summary>
    /// Refreshes the rows in place; bNew rebuilds the list, for a creature that was just found.
    /// </summary>
    public void ReloadInfo(bool bNew)
    {
        if (bNew)
        {
            Reload();
            return;
        }

        List<UserCreature> creatures = AccountManager.CurrentUser.GetUnlockedCreatures();
        BadgeCount = 0;
        for (int i = 0; i < _items.Count && i < creatures.Count; ++i)
        {
            _items[i].SetCreature(creatures[i], AccountManager.CurrentUser.GetTeam(creatures[i].name) != null);
            if (creatures[i].IsNew)
                BadgeCount++;
        }
    }

    public Vector3 GetCreaturePos(string creatureName)
    {
        UICreatureItem item = _items.Find(x => x.creatureName == creatureName);
        return item != null ? item.transform.position : Vector3.zero;
    }

    /// <summary>
    /// Raises the list over the team section while a creature is picked for a slot.
    /// </summary>
    public void ScrollUp()
    {
        rtList.DOAnchorPosY(scrollUpY, 0.3f);
    }

    public void ScrollDown()
    {
        rtList.DOAnchorPosY(0f, 0.3f);
    }
}
