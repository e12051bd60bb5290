namespace Weldefen.CoolendarCommonApi.DataContracts
{
    /// <summary>
    /// The unit of a repeat. Stored as 'D', 'W', 'M' and 'Y' (RepeatIntervalTypeHelper).
    /// </summary>
    public enum RepeatIntervalType
    {
        /// <summary>
        /// Every n days.
        /// </summary>
        Date,

        /// <summary>
        /// Every n weeks, on the days of IntervalDayOfWeeks.
        /// </summary>
        Week,

        /// <summary>
        /// Every n months, on the day IntervalSubtype picks.
        /// </summary>
        Month,

        /// <summary>
        /// Every n years, on the day IntervalSubtype picks.
        /// </summary>
        Year,

        /// <summary>
        /// The same as Date.
        /// </summary>
        Daily = Date,
    }
}
