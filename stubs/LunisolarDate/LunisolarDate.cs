// Stand-in for the third-party LunisolarDate class (a Korean lunar date), which is not in the
// repository. Only the members the project calls: the lunar date of a solar date, with its Month
// and Day, over System.Globalization.KoreanLunisolarCalendar. A leap month keeps the number of the
// month it repeats.
using System;
using System.Globalization;

namespace LunisolarDate
{
    public class LunisolarDate
    {
        static readonly KoreanLunisolarCalendar Calendar = new KoreanLunisolarCalendar();

        public int Month { get; private set; }
        public int Day { get; private set; }

        public static LunisolarDate ConvertFromSolarDate(DateTime solarDate)
        {
            int year = Calendar.GetYear(solarDate);
            int month = Calendar.GetMonth(solarDate);
            // GetLeapMonth gives the 1-based position of the leap month in the year (0 when there is
            // none); that month and all after it are one past their lunar number.
            int leapMonth = Calendar.GetLeapMonth(year);
            if (leapMonth > 0 && month >= leapMonth)
                month--;

            return new LunisolarDate
            {
                Month = month,
                Day = Calendar.GetDayOfMonth(solarDate),
            };
        }
    }
}
