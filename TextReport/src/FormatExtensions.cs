/*
 * Turns doubles into exponent-suffixed strings, rounds them to significant digits, and reformats
 * numeric strings to fixed decimals; the helpers share no state.
 */
using System;
using System.Globalization;


namespace TextReport {

    public static class FormatExtensions {

        /// <summary>convert double to engineering format i.e E3 or E6</summary>
        public static string ToEngineering( this double value ) {
            var mag = Math.Abs( value );
            // The exponent is a multiple of three, so 12345 gives floor(4.09 / 3) * 3 = 3;
            // magnitudes under 0.001, including zero, keep exponent 0.
            var powerOfTen = mag < 0.001 ? 0 : (int)(Math.Floor( Math.Log10( mag ) / 3 ) * 3);
            var scaled = value * Math.Pow( 10, -powerOfTen );
            var scaledStr = scaled.ToString( CultureInfo.InvariantCulture );
            // The suffix is added only when the invariant text has no exponent of its own.
            if ( !scaledStr.Contains( "E" ) )
                scaledStr += string.Format( "E{0}", powerOfTen );
            return scaledStr;
        }

        /// <summary>convert double to scientific format, let string format do the rounding</summary>
        public static string ToScientific( this double value ) {
            var mag = Math.Abs( value );
            // Any integer exponent here, so 5000 gives floor(3.69) = 3.
            var powerOfTen = mag < 0.001 ? 0 : (int)Math.Floor( Math.Log10( mag ) );
            var scaled = value * Math.Pow( 10, -powerOfTen );
            var scaledStr = scaled.ToString( CultureInfo.InvariantCulture );
            if ( !scaledStr.Contains( "E" ) )
                scaledStr += string.Format( "E{0}", powerOfTen );
            return scaledStr;
        }

        public static double RoundToSignificantDigits( this double value, int digits ) {
            // Zero returns early because Log10(0) is negative infinity.
            if ( value == 0 )
                return 0;
            // For 1234 with 2 digits, scale is 10^4, 0.1234 rounds to 0.12, and times scale gives
            // 1200.
            var scale = Math.Pow( 10, Math.Floor( Math.Log10( Math.Abs( value ) ) ) + 1 );
            return scale * Math.Round( value / scale, digits );
        }

        /// <summary>handle variable significant digits in one argument</summary>
        public static string FormatToSignificantDigits( this string value, int digits ) {
            // Digits 0 becomes 2, and digits 3 gives F3, three decimal places, using the current
            // culture.
            var format = string.Format( "0:F{0}", digits is 0 ? 2 : digits );
            return String.Format( "{" + format + "}", double.Parse( value ) );
        }
    }
}
