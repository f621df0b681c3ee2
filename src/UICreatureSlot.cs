/*
 * A MonoBehaviour holding one public Image field, icon, and nothing else.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICreatureSlot : MonoBehaviour
{
    public Image icon;
}
