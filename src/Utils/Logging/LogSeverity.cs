namespace IXVEVO.Vision.Utils.Logging
{
    /// <summary>
    /// Severity of a log call, from the most to the least urgent. A system level writes every call
    /// whose severity is at or above it in this order.
    /// </summary>
    public enum LogSeverity
    {
        LvlCritical,
        LvlError,
        LvlWarn,
        LvlUserNotify,
        LvlNormal,
        DbgLvl1,
        DbgLvl2,
        DbgLvl3,
        Test1
    }
}
