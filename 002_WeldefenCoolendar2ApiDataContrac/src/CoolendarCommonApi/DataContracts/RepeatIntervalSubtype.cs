namespace Weldefen.CoolendarCommonApi.DataContracts
{
    /// <summary>
    /// Which day of a month or a year a monthly or yearly repeat falls on. Each value is taken
    /// from the first occurrence (the local start date). The codes stored for them are in
    /// RepeatIntervalSubtypeHelper.
    /// </summary>
    public enum RepeatIntervalSubtype
    {
        /// <summary>
        /// Month: the start's day of the month. Months without that day are skipped.
        /// </summary>
        MonthDay,

        /// <summary>
        /// Month: the n-th weekday of the month, both taken from the start.
        /// </summary>
        DayOfWeeks,

        /// <summary>
        /// Month: the n-th weekday counted from the end of the month.
        /// </summary>
        ReverseDayOfWeeks,

        /// <summary>
        /// Month: the last day of the month.
        /// </summary>
        LastDay,

        /// <summary>
        /// Year: the start's month and day. Years without that day (29 February) are skipped.
        /// </summary>
        Dates,

        /// <summary>
        /// Year: the n-th weekday of the start's month.
        /// </summary>
        DayOfWeeksInMonth,

        /// <summary>
        /// Year: the n-th weekday counted from the end of the start's month.
        /// </summary>
        ReverseDayOfWeeksInMonth,

        /// <summary>
        /// Year: the last day of the start's month.
        /// </summary>
        LastDayInMonth,

        /// <summary>
        /// Year: the n-th weekday of the year.
        /// </summary>
        DayOfWeeksInYear,

        /// <summary>
        /// Year: the n-th weekday counted from the end of the year.
        /// </summary>
        ReverseDayOfWeeksInYear,

        /// <summary>
        /// Year: the last day of the year.
        /// </summary>
        LastDayInYear,
    }
}
