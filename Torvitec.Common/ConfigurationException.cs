using System;

namespace Torvitec.Common
{
    /// <summary>
    /// Thrown when a configuration lacks a value that is required.
    /// </summary>
    public class ConfigurationException : Exception
    {
        public ConfigurationException(string message)
            : base(message)
        {
        }
    }
}
