using UnityEngine.UI;

public class UnAnimatedButton : Button
{
    public void Cancel()
    {
        throw new System.NotImplementedException();
    }
}
