/*
 * A popup with no behaviour beyond what the shared base popup gives it.
 */
using UnityEngine;

public class CompletedPopup : BasePopup<CompletedPopup>
{
}
