// Stand-in for the IVI.NET shared components (Ivi.Driver): result structs, event arguments and
// PrecisionTimeSpan. Own code, written from the drivers' calls.
using System;

namespace Ivi.Driver
{
    public struct ErrorQueryResult
    {
        public ErrorQueryResult(int code, string message)
            : this()
        {
            Code = code;
            Message = message;
        }

        public int Code { get; private set; }
        public string Message { get; private set; }
    }

    public struct SelfTestResult
    {
        public SelfTestResult(int code, string message)
            : this()
        {
            Code = code;
            Message = message;
        }

        public int Code { get; private set; }
        public string Message { get; private set; }
    }

    public class WarningEventArgs : EventArgs
    {
        public WarningEventArgs(Guid code, string text)
        {
            Code = code;
            Text = text;
        }

        public Guid Code { get; private set; }
        public string Text { get; private set; }
    }

    /// <summary>
    /// In this stub, CoercionEventArgs and InterchangeCheckWarningEventArgs carry no data. In
    /// IVI.NET, each of them has a Text property that describes the coercion or the warning.
    /// </summary>
    public class CoercionEventArgs : EventArgs
    {
    }

    public class InterchangeCheckWarningEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A time span in seconds, kept as whole seconds plus a fraction in [0, 1) so that equal
    /// values built either way (FromSeconds or the two-part constructor) compare equal exactly.
    /// </summary>
    public struct PrecisionTimeSpan : IEquatable<PrecisionTimeSpan>
    {
        public static readonly PrecisionTimeSpan Zero = new PrecisionTimeSpan(0.0, 0.0);
        public static readonly PrecisionTimeSpan MaxValue = new PrecisionTimeSpan(double.MaxValue, 0.0);

        private readonly double _wholeSeconds;
        private readonly double _fractionalSeconds;

        public PrecisionTimeSpan(double seconds, double fractionalSeconds)
        {
            double whole = Math.Floor(seconds) + Math.Floor(fractionalSeconds);
            double fraction = (seconds - Math.Floor(seconds)) + (fractionalSeconds - Math.Floor(fractionalSeconds));
            if (fraction >= 1.0)
            {
                whole += 1.0;
                fraction -= 1.0;
            }
            _wholeSeconds = whole;
            _fractionalSeconds = fraction;
        }

        public static PrecisionTimeSpan FromSeconds(double seconds)
        {
            return new PrecisionTimeSpan(seconds, 0.0);
        }

        public double TotalSeconds
        {
            get { return _wholeSeconds + _fractionalSeconds; }
        }

        public bool Equals(PrecisionTimeSpan other)
        {
            return _wholeSeconds == other._wholeSeconds && _fractionalSeconds == other._fractionalSeconds;
        }

        public override bool Equals(object obj)
        {
            return obj is PrecisionTimeSpan && Equals((PrecisionTimeSpan)obj);
        }

        public override int GetHashCode()
        {
            return _wholeSeconds.GetHashCode() ^ _fractionalSeconds.GetHashCode();
        }

        public static bool operator ==(PrecisionTimeSpan left, PrecisionTimeSpan right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(PrecisionTimeSpan left, PrecisionTimeSpan right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return TotalSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture) + " s";
        }
    }
}
