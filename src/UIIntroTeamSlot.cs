using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// A side of the versus screen: the player's name over its creatures.
/// </summary>
public class UIIntroTeamSlot : MonoBehaviour
{
    public TextMeshProUGUI userName;
    public UINewTeamSlot[] slots;

    public void SetCreatures(List<UserCreature> creatures, bool isOpponent = false)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i].gameObject.SetActive(i < creatures.Count);
            if (i < creatures.Count)
                slots[i].SetCreature(creatures[i].cData, !isOpponent);
        }
    }
}
