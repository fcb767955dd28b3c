/*
 * Mirrors the Win32 SYSTEMTIME structure so the kernel32 GetLocalTime and GetSystemTime calls can
 * fill it directly, exposing their results through Now and UtcNow. It also converts to and from
 * DateTime. Equality compares all eight fields, while the hash code and ToDateTime ignore
 * DayOfWeek.
 */
namespace ActDiag
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Sequential layout of eight 16-bit fields matches the eight WORD members of SYSTEMTIME in
    /// order; reordering the fields would scramble what the native calls write.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SystemTime
    {
        public short Year;
        public short Month;
        public short DayOfWeek;
        public short Day;
        public short Hour;
        public short Minute;
        public short Second;
        public short Milliseconds;
        /// <summary>
        /// GetLocalTime fills in local time and GetSystemTime fills in UTC; ExactSpelling binds
        /// each name as written, without A or W suffixes.
        /// </summary>
        [DllImport("kernel32.dll", ExactSpelling=true)]
        internal static extern void GetLocalTime(out SystemTime localTime);
        [DllImport("kernel32.dll", ExactSpelling=true)]
        internal static extern void GetSystemTime(out SystemTime localTime);
        /// <summary>
        /// Returns false for null or for any other type; two values that differ only in DayOfWeek
        /// are unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            Type type = this.GetType();
            Type type2 = obj.GetType();
            if (type != type2)
            {
                return false;
            }
            SystemTime other = (SystemTime) obj;
            return (this.Year == other.Year)
                && (this.Month == other.Month)
                && (this.DayOfWeek == other.DayOfWeek)
                && (this.Day == other.Day)
                && (this.Hour == other.Hour)
                && (this.Minute == other.Minute)
                && (this.Second == other.Second)
                && (this.Milliseconds == other.Milliseconds);
        }

        /// <summary>
        /// Equal values give equal DateTimes, so their hashes agree. ToDateTime throws on invalid
        /// fields, so hashing a default value, with Year and Month 0, throws too.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ToDateTime().GetHashCode();
        }

        public static bool operator ==(SystemTime systemTime1, SystemTime systemTime2)
        {
            return systemTime1.Equals(systemTime2);
        }

        public static bool operator !=(SystemTime systemTime1, SystemTime systemTime2)
        {
            return !(systemTime1 == systemTime2);
        }

        public DateTime ToDateTime()
        {
            return ToDateTime(this);
        }

        public static SystemTime UtcNow
        {
            get
            {
                SystemTime system;
                GetSystemTime(out system);
                return system;
            }
        }

        public static SystemTime Now
        {
            get
            {
                SystemTime system;
                GetLocalTime(out system);
                return system;
            }
        }

        /// <summary>
        /// DayOfWeek is dropped and the result has Unspecified Kind, so UtcNow.ToDateTime() is not
        /// marked as UTC; fields outside DateTime's ranges throw ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime ToDateTime(SystemTime time)
        {
            short num = time.Year;
            short num2 = time.Month;
            short num3 = time.Day;
            short num4 = time.Hour;
            short num5 = time.Minute;
            short num6 = time.Second;
            short num7 = time.Milliseconds;
            return new DateTime(num, num2, num3, num4, num5, num6, num7);
        }

        /// <summary>
        /// The DayOfWeek enum numbers Sunday as 0, as SYSTEMTIME does, so the cast maps directly.
        /// Ticks below a millisecond are lost: 12.9 ms becomes 12, so a round trip can return a
        /// different DateTime.
        /// </summary>
        public static SystemTime FromDateTime(DateTime dateTime)
        {
            SystemTime system;
            system.Year = (short) dateTime.Year;
            system.Month = (short) dateTime.Month;
            system.DayOfWeek = (short) dateTime.DayOfWeek;
            system.Day = (short) dateTime.Day;
            system.Hour = (short) dateTime.Hour;
            system.Minute = (short) dateTime.Minute;
            system.Second = (short) dateTime.Second;
            system.Milliseconds = (short) dateTime.Millisecond;
            return system;
        }
    }
}
