/*
 * Maps each of the eleven RepeatIntervalSubtype values to a one-character code and back, so a
 * stored code reads back as the value it was written from. ConvertFrom reads a code. The extension
 * ConvertToString writes one. The nullable ConvertToString lets day and week repeats, which have
 * no subtype, go through as null. An unrecognised code or value raises ArgumentException rather
 * than yielding a default.
 */
namespace Weldefen.CoolendarCommonApi.DataContracts
{
    using System;

    /// <summary>
    /// Converts RepeatIntervalSubtype to and from the IntervalSubtype codes of CL2_ScheduleRepeats:
    /// '0' to '3' for months and 'A' to 'G' for years. Null, the subtype of day and week repeats,
    /// passes through as null.
    /// </summary>
    public static class RepeatIntervalSubtypeHelper
    {
        /// <summary>
        /// Reads a code without regard to case: the input is upper-cased first, so "b" yields
        /// DayOfWeeksInMonth, while digits are unaffected. Month codes '0' to '3' match the enum's
        /// numeric values 0 to 3, and year codes 'A' to 'G' stand for values 4 to 10.
        /// </summary>
        public static RepeatIntervalSubtype? ConvertFrom(string value)
        {
            if (value == null)
            {
                return null;
            }
            switch (value.ToUpper())
            {
                case "0":
                    return RepeatIntervalSubtype.MonthDay;
                case "1":
                    return RepeatIntervalSubtype.DayOfWeeks;
                case "2":
                    return RepeatIntervalSubtype.ReverseDayOfWeeks;
                case "3":
                    return RepeatIntervalSubtype.LastDay;
                case "A":
                    return RepeatIntervalSubtype.Dates;
                case "B":
                    return RepeatIntervalSubtype.DayOfWeeksInMonth;
                case "C":
                    return RepeatIntervalSubtype.ReverseDayOfWeeksInMonth;
                case "D":
                    return RepeatIntervalSubtype.LastDayInMonth;
                case "E":
                    return RepeatIntervalSubtype.DayOfWeeksInYear;
                case "F":
                    return RepeatIntervalSubtype.ReverseDayOfWeeksInYear;
                case "G":
                    return RepeatIntervalSubtype.LastDayInYear;
            }
            // An empty string or any other code, such as "H" or "4", falls through to here.
            throw new ArgumentException("Unknown RepeatIntervalSubtype String: " + value);
        }

        public static string ConvertToString(this RepeatIntervalSubtype value)
        {
            switch (value)
            {
                case RepeatIntervalSubtype.MonthDay:
                    return "0";
                case RepeatIntervalSubtype.DayOfWeeks:
                    return "1";
                case RepeatIntervalSubtype.ReverseDayOfWeeks:
                    return "2";
                case RepeatIntervalSubtype.LastDay:
                    return "3";
                case RepeatIntervalSubtype.Dates:
                    return "A";
                case RepeatIntervalSubtype.DayOfWeeksInMonth:
                    return "B";
                case RepeatIntervalSubtype.ReverseDayOfWeeksInMonth:
                    return "C";
                case RepeatIntervalSubtype.LastDayInMonth:
                    return "D";
                case RepeatIntervalSubtype.DayOfWeeksInYear:
                    return "E";
                case RepeatIntervalSubtype.ReverseDayOfWeeksInYear:
                    return "F";
                case RepeatIntervalSubtype.LastDayInYear:
                    return "G";
                // Reached only by a cast of a number that names no member, such as
                // (RepeatIntervalSubtype)11.
                default:
                    throw new ArgumentException("Unknown RepeatIntervalSubtype: " + value);
            }
        }

        /// <summary>
        /// Not an extension method, so it is called as
        /// RepeatIntervalSubtypeHelper.ConvertToString(x). A null input returns null instead of
        /// throwing.
        /// </summary>
        public static string ConvertToString(RepeatIntervalSubtype? value)
        {
            return value == null ? null : value.Value.ConvertToString();
        }
    }
}
