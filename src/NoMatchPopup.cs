/*
 * Declares a popup type that adds nothing to what BasePopup gives it.
 */
using UnityEngine;

public class NoMatchPopup : BasePopup<NoMatchPopup>
{
}
