using System;

namespace VideoOS.Transact.COMInterface
{
    public class TimeConverter
    {
        /// <summary>
        /// _dt1970 is the Unix epoch converted to local standard time, so the double and string conversions
        /// produce local times. FromLong uses 1601 without any zone adjustment.
        /// </summary>
        protected static readonly DateTime _dt1970;
        protected static readonly DateTime _dt1601;

        static TimeConverter()
        {
            // BaseUtcOffset leaves out daylight saving, so with a +1h zone the base is 1970-01-01
            // 01:00 Local all year, and each call corrects for DST on its own.
            _dt1970 = DateTime.SpecifyKind(new DateTime(1970, 1, 1) + TimeZoneInfo.Local.BaseUtcOffset, DateTimeKind.Local);
            _dt1601 = new DateTime(1601, 1, 1);
        }

        public static DateTime FromLong(long ticksSince1601)
        {
            // For example, 864000000000 ticks gives 1601-01-02 00:00, with Kind left Unspecified.
            var dt = _dt1601 + new TimeSpan(ticksSince1601);
            return dt;
        }

        public static DateTime FromDouble(double milesec)
        {
            // The cast drops the fraction before scaling by 10000 ticks per ms, so 1500.7 becomes
            // 1500 ms.
            var dt = _dt1970 + new TimeSpan((long)milesec * 10000);

            if (TimeZone.CurrentTimeZone.IsDaylightSavingTime(dt))
            {
                var dl = TimeZone.CurrentTimeZone.GetDaylightChanges(dt.Year);

                // Only the whole-hour part of the delta is added.
                dt = dt.AddHours(dl.Delta.Hours);
            }

            return dt;
        }

        public static DateTime FromString(string milesecString)
        {
            // long.Parse throws on an empty or non-numeric string, and the caller gets that
            // exception.
            var dt = _dt1970 + new TimeSpan((long.Parse(milesecString)) * 10000);

            if (TimeZone.CurrentTimeZone.IsDaylightSavingTime(dt))
            {
                var dl = TimeZone.CurrentTimeZone.GetDaylightChanges(dt.Year);

                dt = dt.AddHours(dl.Delta.Hours);
            }

            return dt;
        }

        /// <summary>
        /// returns milliseconds since 1970
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static double ToDouble(DateTime time)
        {
            if (TimeZone.CurrentTimeZone.IsDaylightSavingTime(time))
            {
                var dl = TimeZone.CurrentTimeZone.GetDaylightChanges(time.Year);

                var ts = dl.Delta;

                // Subtracting the DST hours puts the time back on the standard-time base that
                // _dt1970 uses.
                time = time.AddHours(-ts.Hours);
            }

            // Integer division drops sub-millisecond ticks: 15000 ticks gives 1 ms.
            var t = (time - _dt1970).Ticks / 10000;
            return t;
        }
    }
}
