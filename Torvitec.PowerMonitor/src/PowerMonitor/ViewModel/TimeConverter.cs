/*
 * WPF binding converter between a seconds value and "h:mm:ss" text. Both directions go through
 * IntervalTime, so its limits and logging apply. A null source shows "::", which ConvertBack reads
 * as zero.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PowerMonitor.ViewModel
{
    [ValueConversion(typeof(double), typeof(string))]
    public class TimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // The cast requires a boxed double; any other numeric type throws
                // InvalidCastException.
                return IntervalTime.FromSeconds((double)value).ToHmsString();
            }
            else
            {
                return "::";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Malformed text is not rejected here; FromHmsString logs it and returns zero seconds.
            return IntervalTime.FromHmsString((string)value).Seconds;
        }
    }
}
