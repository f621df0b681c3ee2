using System;

/// <summary>
/// Keeps the offset between the server clock and this device's clock.
/// </summary>
public class TimeManager : Singleton<TimeManager>
{
    static TimeSpan _offset = TimeSpan.Zero;

    protected override void OnInit()
    {
        _initialized = true;
    }

    /// <summary>
    /// The server's UTC now, as sent at login.
    /// </summary>
    public static void Init(DateTime serverUtc)
    {
        _offset = serverUtc - DateTime.UtcNow;
    }

    /// <summary>
    /// A time on the server's clock, moved to this device's UTC clock so it compares with DateTime.UtcNow.
    /// </summary>
    public static DateTime ToServerDate(DateTime date)
    {
        return date - _offset;
    }
}
