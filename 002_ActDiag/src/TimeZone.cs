namespace ActDiag
{
    using System;

    /// <summary>
    /// A time zone as an ACT activity stores it (Windows' TIME_ZONE_INFORMATION): gs the bias,
    /// gv the standard bias and gy the daylight bias, in minutes (UTC = local time + bias);
    /// gx the change to daylight time and gu the change back to standard time, as the month, the
    /// day of the week, the week of the month (5 = last) and the time of day. Month 0: no change.
    /// </summary>
    internal struct TimeZoneInformation
    {
        internal int gs;
        internal int gv;
        internal int gy;
        internal SystemTime gx;
        internal SystemTime gu;
    }

    /// <summary>One time zone of this machine: ڒ its display name, ۥ its rules this year.</summary>
    internal class c : IComparable
    {
        internal string ڒ;
        internal TimeZoneInformation ۥ;

        internal c(TimeZoneInfo zone, int year)
        {
            TimeSpan offset = zone.BaseUtcOffset;
            this.ڒ = string.Format("(GMT{0}{1:hh\\:mm}) {2}", (offset < TimeSpan.Zero) ? "-" : "+", offset, zone.Id);
            this.ۥ.gs = -(int)offset.TotalMinutes;
            foreach (TimeZoneInfo.AdjustmentRule rule in zone.GetAdjustmentRules())
            {
                if ((rule.DaylightDelta != TimeSpan.Zero) && (rule.DateStart.Year <= year) && (rule.DateEnd.Year >= year))
                {
                    this.ۥ.gy = -(int)rule.DaylightDelta.TotalMinutes;
                    this.ۥ.gx = Transition(rule.DaylightTransitionStart, rule.DateStart.Year);
                    this.ۥ.gu = Transition(rule.DaylightTransitionEnd, rule.DateEnd.Year);
                    break;
                }
            }
        }

        /// <summary>All time zones of this machine, with the rules in force this year.</summary>
        internal static c[] gm()
        {
            var zones = TimeZoneInfo.GetSystemTimeZones();
            c[] result = new c[zones.Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new c(zones[i], DateTime.Today.Year);
            }
            return result;
        }

        /// <summary>
        /// A fixed date becomes its weekday and week of the month; the time of day is rounded up to
        /// the minute, as zone data gives a change back at 2:00 as 1:59:59.
        /// </summary>
        private static SystemTime Transition(TimeZoneInfo.TransitionTime time, int year)
        {
            SystemTime result = new SystemTime();
            result.Month = (short)time.Month;
            if (time.IsFixedDateRule)
            {
                int days = DateTime.DaysInMonth(year, time.Month);
                DateTime date = new DateTime(year, time.Month, Math.Min(time.Day, days));
                result.DayOfWeek = (short)date.DayOfWeek;
                result.Day = (short)((date.Day + 7 > days) ? 5 : ((date.Day - 1) / 7) + 1);
            }
            else
            {
                result.DayOfWeek = (short)time.DayOfWeek;
                result.Day = (short)time.Week;
            }
            int minutes = Math.Min((int)Math.Ceiling(time.TimeOfDay.TimeOfDay.TotalMinutes), (24 * 60) - 1);
            result.Hour = (short)(minutes / 60);
            result.Minute = (short)(minutes % 60);
            return result;
        }

        /// <summary>West to east (largest bias first), then by name.</summary>
        public int CompareTo(object obj)
        {
            c other = (c)obj;
            int order = other.ۥ.gs.CompareTo(this.ۥ.gs);
            return (order != 0) ? order : string.CompareOrdinal(this.ڒ, other.ڒ);
        }
    }
}
