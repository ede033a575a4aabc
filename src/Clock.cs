/// <summary>
/// Reads the current local time as 100-nanosecond ticks from DateTime.Now.
/// </summary>
internal static class Clock
{
    public static long GetTicks()
    {
        return System.DateTime.Now.Ticks;
    }
}
