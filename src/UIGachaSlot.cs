/*
 * Component with no state; its constructor, Start and Update are empty.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIGachaSlot : MonoBehaviour
{
    public UIGachaSlot ()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
