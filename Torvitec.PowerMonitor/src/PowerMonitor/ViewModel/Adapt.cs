/*
 * Helpers that turn loosely typed cell values into numbers and compare doubles with a tolerance.
 * Unparseable cells become sentinel values (NaN, -1, false), and IsNullOrEqualDouble treats the
 * NaN sentinel as a match.
 */
using System;

namespace PowerMonitor.ViewModel
{
    public class Adapt
    {
        /// <summary>
        /// Both values are rounded to three decimals first, so 1.0004 and 1.0001 both become 1.000
        /// and compare equal.
        /// </summary>
        public static bool EqualDouble(double value1, double value2)
        {
            double val1 = Math.Round(value1, 3);
            double val2 = Math.Round(value2, 3);
            return Math.Abs(val1 - val2) < .001;
        }

        public static bool IsNullOrEqualDouble(double val1, double val2)
        {
            // NaN on either side counts as equal, so a blank cell read by CellToDouble never
            // reports a mismatch.
            if (Double.IsNaN(val1) || Double.IsNaN(val2))
            {
                return true;
            }
            return EqualDouble(val1, val2);
        }

        public static double CellToDouble(object obj)
        {
            double val = Double.NaN;
            if (obj != null)
            {
                // TryParse uses the current culture, so the decimal separator depends on the
                // machine settings.
                if (!Double.TryParse(obj.ToString(), out val))
                {    // may be empty or 'n/a'
                    val = Double.NaN;
                }
            }
            return val;
        }
        public static int CellToInt(object obj)
        {
            int val = -1;
            if (obj != null)
            {
                if (!Int32.TryParse(obj.ToString(), out val))
                {    // may be empty or 'n/a'
                    val = -1;
                }
            }
            return val;
        }
        public static bool CellToBool(object obj)
        {
            bool val = false;
            if (obj != null)
            {
                if (!Boolean.TryParse(obj.ToString(), out val))
                {    // may be empty or 'n/a'
                    val = false;
                }
            }
            return val;
        }

    }
}
