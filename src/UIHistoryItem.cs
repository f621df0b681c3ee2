/*
 * A MonoBehaviour holding one public Image field, icon, and no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHistoryItem : MonoBehaviour
{
    public Image icon;
}
