/*
 * Represents a duration stored internally as seconds in _value, whatever unit it was created from.
 * The factories convert their input to seconds. Value, ToString and ToFullString report the
 * duration in the unit given by Units, which is fixed to seconds, so for now Value equals Seconds.
 * FromHmsString and ToHmsString convert between seconds and "h:mm:ss" text, limited to 0 through
 * 99:59:59, and they log out-of-range or malformed input instead of throwing.
 */
using Torvitec.Common.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace PowerMonitor.ViewModel
{
    // Setting IntervalTimeUnits.Default means use user interface units
    public enum IntervalTimeUnits { Default, Seconds, Minutes, Hours };              // Order must be from most-precise to least precise

    public class IntervalTime
    {
        /// <summary>
        /// Array positions match the enum values, so FromName and ToName can cast between an index
        /// and IntervalTimeUnits.
        /// </summary>
        private static string[] Names = Enum.GetNames(typeof(IntervalTimeUnits));     // { "Default", "Seconds", "Minutes", "Hours"}
        /// <summary>
        /// Indexed by enum value as well; Default has no symbol.
        /// </summary>
        private static string[] UnitStrings = { "", "s", "min", "h" };

        #region *** Constructors and Factories ***

        private IntervalTime() { }
        /// <summary>
        /// Default is resolved to Units, which is currently Seconds, so FromValue treats its input
        /// as seconds.
        /// </summary>
        private IntervalTime(double time, IntervalTimeUnits units = IntervalTimeUnits.Default)
        {
            if (units == IntervalTimeUnits.Default)
            {
                units = IntervalTime.Units;
            }
            switch (units)
            {
            case IntervalTimeUnits.Seconds:
                    _value = time;
                    break;
                case IntervalTimeUnits.Minutes:
                    _value = MinutesToSeconds(time);
                    break;
                case IntervalTimeUnits.Hours:
                    _value = HoursToSeconds(time);
                    break;
                default:
                    throw new ArgumentException("IntervalTime: Error: Unknown units value", "units");
            }
        }

        public static IntervalTime FromSeconds(double time)
        {
            return new IntervalTime(time, IntervalTimeUnits.Seconds);
        }

        public static IntervalTime FromMinutes(double time)
        {
            return new IntervalTime(time, IntervalTimeUnits.Minutes);
        }

        public static IntervalTime FromHours(double time)
        {
            return new IntervalTime(time, IntervalTimeUnits.Hours);
        }

        public static IntervalTime FromValue(double time)
        {
            return new IntervalTime(time, IntervalTimeUnits.Default);
        }

        public static IntervalTime FromHmsString(String input)
        {
            double hours = 0;
            double minutes = 0;
            double seconds = 0;

            // Fewer than two colons are padded on the right, so "5" becomes "5::" (5 hours) and
            // "5:30" becomes "5:30:" (5 h 30 min).
            int numofColons = input.Count(x => x == ':');

            if (numofColons < 2)
            {
                StringBuilder temp = new StringBuilder(input);

                for (int i = numofColons; i < 2; i++)
                    temp.Append(":");

                input = temp.ToString();
            }


            // Each field is optional, has one or two digits and may have spaces around it; three
            // or more colons fail to match. Malformed input is logged and treated as zero.
            Regex verify = new Regex(@"^ *(\d{1,2})? *: *(\d{1,2})? *: *(\d{1,2})? *$");

            if (!verify.IsMatch(input))
            {
                Log<IntervalTime>.Error("IntervalTime: Incorrect time field format: '" + input + "'");
                input = "0:00:00";
            }

            List<string> timeValues = new List<string>(input.Split(':'));

            // Empty fields count as zero; int.Parse cannot fail here because the regex allowed
            // only digits.
            hours += (String.IsNullOrWhiteSpace(timeValues[0]) ? 0 : int.Parse(timeValues[0]));
            minutes += (String.IsNullOrWhiteSpace(timeValues[1]) ? 0 : int.Parse(timeValues[1]));
            seconds += (String.IsNullOrWhiteSpace(timeValues[2]) ? 0 : int.Parse(timeValues[2]));

            // Each field can be up to 99, so one carry is enough: "1:75:90" gives 30 s, 76 min,
            // then 16 min and 2 h, which is 8190 seconds.
            if (seconds > 59)
            {
                seconds -= 60;
                minutes++;
            }
            if (minutes > 59)
            {
                minutes -= 60;
                hours++;
            }
            // Hours can reach 100 only through a carry, for example "99:60:00", and the result is
            // clamped to 99:59:59.
            if (hours > 99)
            {
                Log<IntervalTime>.Error("IntervalTime: Time exceeds maximum of '99:59:59': '" + input + "'");
                hours = 99;
                minutes = seconds = 59;
            }

            return new IntervalTime(seconds + minutes * 60 + hours * 60 * 60, IntervalTimeUnits.Seconds);
        }
        #endregion

        #region *** Public Functions ***

        /// <summary>
        /// Because this is fixed, the minute and hour branches in Value and in the constructor are
        /// not reached.
        /// </summary>
        public static IntervalTimeUnits Units
        {
            // NOTE: units always seconds at this time
            get
            {
                return IntervalTimeUnits.Seconds;
            }
        }

        public static IntervalTimeUnits FromName(String name)
        {
            // The search starts at index 1, so "Default" never matches, and an unknown name
            // returns Default. The match is case-sensitive.
            int indx = Array.IndexOf(Names, name, 1);     // value in first slot is not legal user visible name
            if (indx >= 0)
            {
                return (IntervalTimeUnits)indx;
            }
            else
            {
                return IntervalTimeUnits.Default;
            }
        }

        public static String ToName(int units)
        {
            try
            {
                // An out-of-range index throws, and the catch turns that into an empty string.
                return Names[units];
            }
            catch { }
            return String.Empty;
        }

        public static String ToName(IntervalTimeUnits intervalTimeUnits)
        {
            return ToName((int)intervalTimeUnits);
        }

        public static String UnitSymbol()
        {
            try
            {
                // With Units fixed to Seconds this returns "s", so ToFullString gives, for
                // example, "90 s".
                return UnitStrings[(int)Units];
            }
            catch { }
            return String.Empty;
        }

        public double Value
        {
            set
            {
                switch (Units)
                {
                    case IntervalTimeUnits.Seconds:
                        _value = value;
                        break;
                    case IntervalTimeUnits.Minutes:
                        _value = MinutesToSeconds(value);
                        break;
                    case IntervalTimeUnits.Hours:
                        _value = HoursToSeconds(value);
                        break;
                }
            }
            get
            {
                double value = _value;
                switch (Units)
                {
                    case IntervalTimeUnits.Minutes:
                        value = SecondsToMinutes(_value);
                        break;
                    case IntervalTimeUnits.Hours:
                        value = SecondsToHours(_value);
                        break;
                }
                return value;
            }
        }
        public double Seconds
        {
            get
            {
                return _value;
            }
        }
        public double Minutes
        {
            get
            {
                return SecondsToMinutes(_value);
            }
        }
        public double Hours
        {
            get
            {
                return SecondsToHours(_value);
            }
        }

        /// <summary>
        /// Formats Value in the current culture, so the result can contain fractions such as
        /// "90.5".
        /// </summary>
        public override String ToString()
        {
            return Value.ToString();
        }

        public String ToFullString()
        {
            return ToString() + " " + UnitSymbol();
        }

        public String ToHmsString()
        {
            // 99*3600 + 59*60 + 59 = 359999.
            int maxValue = 359999;              // max is 99 hours, 59 min, 59 sec

            int totalSeconds = 0;
            try
            {
                // Convert.ToInt32 rounds half to even; NaN or values outside int range throw
                // OverflowException, which becomes -1 and takes the error path.
                totalSeconds = Convert.ToInt32(_value);
            }
            catch
            {
                totalSeconds = -1;
            }

            if (totalSeconds < 0 || totalSeconds > maxValue)
            {
                Log<IntervalTime>.Error(String.Format("IntervalTime: For this format, time in seconds must be between 0 and {0}: '{1}'",
                                       maxValue, _value));
                return "?:??:??";
            }

            // For example, 3725 s gives 5 s, then 62 min, giving 2 min and 1 h, so the result is
            // "1:02:05". Hours are not zero-padded.
            int seconds = totalSeconds % 60;
            totalSeconds /= 60;
            int minutes = totalSeconds % 60;
            totalSeconds /= 60;
            int hours = totalSeconds;

            StringBuilder time = new StringBuilder();
            time.Append(hours);
            time.Append(":");
            time.Append(minutes.ToString("D2"));
            time.Append(":");
            time.Append(seconds.ToString("D2"));
            return time.ToString();
        }
        #endregion

        #region *** Private Functions ***
        private double SecondsToMinutes(double val)
        {
            return val / 60d;
        }
        private double MinutesToSeconds(double val)
        {
            return val * 60d;
        }
        private double SecondsToHours(double val)
        {
            return val / 3600d;
        }
        private double HoursToSeconds(double val)
        {
            return val * 3600d;
        }
        #endregion

        private double _value;
    }
}
