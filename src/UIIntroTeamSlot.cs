using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class UIIntroTeamSlot : MonoBehaviour
{
    public TextMeshProUGUI userName;

    public void SetCreatures(List<UserCreature> creatures, bool isOpponent = false)
    {
        throw new System.NotImplementedException();
    }
}
