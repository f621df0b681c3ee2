using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class UIResultTeamSlot : MonoBehaviour
{
    public TextMeshProUGUI userName;

    public void SetCreatures(List<UserCreature> creatures)
    {
        throw new System.NotImplementedException();
    }
}
