// Stand-in for the IVI.NET shared components (Ivi.Driver): the exceptions the drivers throw.
// Own code, written from the drivers' calls.
using System;

namespace Ivi.Driver
{
    public class OutOfRangeException : Exception
    {
        public OutOfRangeException(string message)
            : base(message)
        {
        }
    }

    public class InvalidOptionValueException : Exception
    {
        public InvalidOptionValueException(string optionName, string optionValue)
            : base(string.Format("The value '{1}' of option '{0}' is invalid.", optionName, optionValue))
        {
        }
    }

    public class UnknownOptionException : Exception
    {
        public UnknownOptionException(string message, string optionName)
            : base(message + ": " + optionName)
        {
        }
    }

    public class FileFormatException : Exception
    {
        public FileFormatException(string message)
            : base(message)
        {
        }
    }
}
