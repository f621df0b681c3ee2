using System;

/// <summary>
/// Keeps the offset between the server clock and this device's clock.
/// </summary>
public class TimeManager : Singleton<TimeManager>
{
    public static void Init(DateTime serverUtc)
    {
        throw new NotImplementedException();
    }

    public static DateTime ToServerDate(DateTime date)
    {
        throw new NotImplementedException();
    }
}
