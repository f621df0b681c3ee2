using UnityEngine;

public class UINewTeamSlot : MonoBehaviour
{
    public int hpPosition;

    public void SetCreature(CreatureData cData, bool isLocal)
    {
        throw new System.NotImplementedException();
    }
}
