using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One creature of a team in the match: its avatar (the opponent's faces the other way) and name.
/// </summary>
public class UINewTeamSlot : MonoBehaviour
{
    public Image icon;
    public TextMeshProUGUI title;
    public int hpPosition;

    public void SetCreature(CreatureData cData, bool isLocal)
    {
        icon.sprite = Resources.Load<SpriteRenderer>(cData.icon).sprite;
        icon.transform.localScale = new Vector3(isLocal ? 1f : -1f, 1f, 1f);
        title.text = cData.Title;
        gameObject.SetActive(true);
    }
}
