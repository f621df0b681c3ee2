using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Test tool: every PvE stage as a UINewPvEItem row; a row opens the stage in test mode.
/// </summary>
public class NewPvEPopup : BasePopup<NewPvEPopup>
{
    public GameObject goContent;
    public GameObject prefabItem;

    private List<UINewPvEItem> _items = new List<UINewPvEItem>();

    protected override void OnOpen()
    {
        // The rows are built once: the stage table does not change while the game runs.
        if (_items.Count > 0)
            return;

        for (int stage = 1; PvEData.GetStage(stage) != null; ++stage)
        {
            UINewPvEItem item = Util.AddChild(goContent, prefabItem).GetComponent<UINewPvEItem>();
            item.SetPVE(PvEData.GetStage(stage));
            _items.Add(item);
        }
    }
}
