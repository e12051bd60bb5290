/*
 * Maps RepeatIntervalType to its one-letter codes and back. ConvertFrom reads a code, upper-casing
 * it first so "w" gives Week, and ConvertToString writes one. Anything outside the four codes or
 * four values throws ArgumentException, while a null code reads as null.
 */
namespace Weldefen.CoolendarCommonApi.DataContracts
{
    using System;

    /// <summary>
    /// Converts RepeatIntervalType to and from the IntervalType codes of CL2_ScheduleRepeats.
    /// </summary>
    public static class RepeatIntervalTypeHelper
    {
        public static RepeatIntervalType? ConvertFrom(string value)
        {
            if (value == null)
            {
                return null;
            }
            switch (value.ToUpper())
            {
                case "D":
                    return RepeatIntervalType.Date;
                case "W":
                    return RepeatIntervalType.Week;
                case "M":
                    return RepeatIntervalType.Month;
                case "Y":
                    return RepeatIntervalType.Year;
            }
            throw new ArgumentException("Unknown RepeatIntervalType String: " + value);
        }

        /// <summary>
        /// Daily shares Date's numeric value, so it is written as "D" and reads back as Date, which
        /// compares equal to Daily.
        /// </summary>
        public static string ConvertToString(this RepeatIntervalType value)
        {
            switch (value)
            {
                case RepeatIntervalType.Date:
                    return "D";
                case RepeatIntervalType.Week:
                    return "W";
                case RepeatIntervalType.Month:
                    return "M";
                case RepeatIntervalType.Year:
                    return "Y";
                // Only a cast of a number that names no member reaches here.
                default:
                    throw new ArgumentException("Unknown RepeatIntervalType: " + value);
            }
        }
    }
}
