/*
 * Holds the CanvasGroup that UIGachaEmpty fades to show its tip.
 */
using UnityEngine;

public class UIGachaEmptyTip : MonoBehaviour
{
    public CanvasGroup canvasGroup;
}
