using UnityEngine;

public class UICreatureItem : MonoBehaviour
{
    public static UICreatureItem Selected;
    public static bool IsSelectedEquipped;

    public string creatureName;
}
