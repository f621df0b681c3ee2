using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Button whose Animator plays the press; the tutorial fires its "Pulse" trigger.
/// </summary>
[RequireComponent(typeof(Animator))]
public class AnimatedButton : Button
{
    public override void OnPointerClick(PointerEventData eventData)
    {
        if (interactable)
            GetComponent<Animator>().SetTrigger("Pressed");

        base.OnPointerClick(eventData);
    }
}
