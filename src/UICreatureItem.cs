using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One row of the creature list. A tap equips the creature into the slot picked for it, swaps it
/// with the selected team slot, or opens the Info / Equip menu.
/// </summary>
public class UICreatureItem : MonoBehaviour
{
    public static UICreatureItem Selected;
    public static bool IsSelectedEquipped;

    public string creatureName;
    public int index;

    public Image icon;
    public Image iconGem;
    public TextMeshProUGUI title;
    public TextMeshProUGUI level;
    public TextMeshProUGUI count;
    public Image progress;
    public GameObject goNew;
    public GameObject goEquipped;

    private bool _equipped;

    public void SetCreature(UserCreature uCreature, bool bEquipped)
    {
        creatureName = uCreature.name;
        _equipped = bEquipped;

        title.text = uCreature.Title;
        level.text = uCreature.level.ToString();
        icon.sprite = Resources.Load<SpriteRenderer>(uCreature.cData.icon).sprite;

        Sprite spriteGem = Configure.DataToSprite(uCreature.cData.type);
        if (spriteGem != null)
            iconGem.overrideSprite = spriteGem;

        if (uCreature.level < 13)
        {
            int costCard = UpgradeData.GetNextCostCard(uCreature.level);
            count.text = string.Format("{0}/{1}", uCreature.count, costCard);
            progress.fillAmount = (float)uCreature.count / costCard;
        }
        else
        {
            count.text = "<color=#29F6FFFF>MAX</color>";
            progress.fillAmount = 1;
        }

        goNew.SetActive(uCreature.IsNew);
        goEquipped.SetActive(bEquipped);
    }

    public void OnPressed()
    {
        UnityEventManager.TriggerIntEvent("SelectCreature", index);

        // An empty team slot waits for a creature: this one is equipped there.
        if (UITeamSlot.SelectedEquip != null)
        {
            UITeamSlot.SelectedEquip = null;
            AccountManager.CurrentUser.EquipCreature(creatureName);
            UIMyTeam.Instance.Reload();
            UICreatures.Instance.Reload();
            LobbyStage.Instance.Reload();
            UITeamScroll.Instance.MoveTeamSection();
            return;
        }

        // A team slot in swap mode waits for its replacement: the swap is confirmed first. An
        // equipped creature goes to SwapModePopup, which refuses it with an alert.
        if (UITeamSlot.Selected != null)
        {
            if (_equipped)
                SwapModePopup.Swap(UITeamSlot.Selected.creatureName, creatureName);
            else
                SwapPopup.Open(UITeamSlot.Selected.creatureName, creatureName, (confirm) =>
                {
                    if (confirm)
                        SwapModePopup.Close();
                });
            return;
        }

        Selected = this;
        IsSelectedEquipped = _equipped;
        ContextMenuPopup.Open(transform.position, (result) =>
        {
            if (result == ContextMenuResult.INFO)
            {
                Selected = null;
                CreaturePopup.Open(creatureName);
            }
            else if (result == ContextMenuResult.SWAP)
            {
                // Equip: straight into a free slot, otherwise the player picks the slot to swap.
                if (AccountManager.CurrentUser.GetTeams().Count < Configure.MAX_TEAM)
                {
                    Selected = null;
                    AccountManager.CurrentUser.EquipCreature(creatureName);
                    UIMyTeam.Instance.Reload();
                    UICreatures.Instance.Reload();
                    LobbyStage.Instance.Reload();
                }
                else
                {
                    UITeamScroll.Instance.MoveTeamSection();
                }
            }
            else
            {
                Selected = null;
            }
        });
    }
}
