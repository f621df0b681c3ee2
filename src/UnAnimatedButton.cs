using UnityEngine.UI;

/// <summary>
/// Button with no press animation, used as a popup's background.
/// </summary>
public class UnAnimatedButton : Button
{
    void OnEnable()
    {
        interactable = true;
    }

    /// <summary>
    /// Drops the taps until the button is shown again, so a background tap cannot close the popup
    /// while it plays.
    /// </summary>
    public void Cancel()
    {
        interactable = false;
    }
}
