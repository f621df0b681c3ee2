using UnityEngine;

public class PowerUpItem : MonoBehaviour
{
    public static Color COLOR_WIND = new Color(0.6f, 0.3f, 0.9f);
    public static Color COLOR_LIFE = new Color(0.3f, 0.8f, 0.3f);
    public static Color COLOR_WARMTH = new Color(0.9f, 0.2f, 0.2f);
    public static Color COLOR_SOLAR = new Color(1f, 0.85f, 0.2f);
    public static Color COLOR_WATER = new Color(0.2f, 0.5f, 1f);
    public static Color COLOR_EARTH = new Color(1f, 0.55f, 0.1f);

    public Item useItem;
    public PowerUpData activeData;
    public int itemColor;
    /// <summary>
    /// Gems of itemColor collected since the last use (PlayStage.CollectChargePowerup).
    /// </summary>
    public int charge;

    public bool IsCharged
    {
        get { return activeData != null && charge >= activeData.charge; }
    }

    /// <summary>
    /// Fires the ability gem: it blasts as the single power gem its tap turned it into.
    /// </summary>
    public void OnUsePressed()
    {
        if (useItem == null)
            return;
        Item item = useItem;
        useItem = null;
        charge = 0;
        item.DestroyAbility();
    }
}
