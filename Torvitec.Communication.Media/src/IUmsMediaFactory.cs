using Torvitec.Common;

namespace Torvitec.Communication.Media
{
    /// <summary>
    /// Factories are discovered through ExportMediaFactoryAttribute and told apart by their
    /// MediaType metadata.
    /// </summary>
    public interface IUmsMediaFactory
    {
        /// <summary>
        /// Create a new UmsMedia instance for the given host, port and gender
        /// </summary>
        IUmsMedia Create(string hostName, string hostPort, UmsGenderType gender);

        /// <summary>
        /// Create a new UmsMedia instance from the given configuration and config section
        /// </summary>
        IUmsMedia Create(IConfiguration configuration, string configSection);
    }
}
