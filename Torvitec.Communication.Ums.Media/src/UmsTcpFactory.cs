/*
 * Builds the TCP media for a UMS role. ActAsClient gives a client that connects to the given
 * address, ActAsServer gives a server that listens on it, and any other role throws. The
 * configuration overload reads the role, host and port from one section and then follows the same
 * path. The instance Create methods delegate to the static ones, so callers can also go through
 * IUmsMediaFactory.
 */
using System;

using Torvitec.Common;
using Torvitec.Communication.Media;

namespace Torvitec.Communication.Ums.Media
{
    [ExportMediaFactory(MediaType = "Tcp")]
    public class UmsTcpFactory : IUmsMediaFactory
    {
        public static IUmsMedia CreateTcpMedia(string hostName, string hostPort, UmsGenderType gender)
        {
            IUmsMedia media = null;
            // Enum values other than the two handled leave media null and reach the throw below.
            switch (gender)
            {
                case UmsGenderType.ActAsClient:
                    media = new UmsTcpClientAsync(hostName, hostPort);
                    break;
                case UmsGenderType.ActAsServer:
                    media = new UmsTcpServerAsync(hostName, hostPort);
                    break;
            }

            if (media == null)
            {
                throw new ArgumentException("could not resolve media element");
            }

            return media;
        }

        public static IUmsMedia CreateTcpMedia(IConfiguration configuration, string configSection)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration", "Cannot create a media object from a null configuration");
            }
            if (string.IsNullOrWhiteSpace(configSection))
            {
                throw new ArgumentNullException("configSection", "Cannot create a media object from a null configuration sections");
            }

            UmsGenderType genderType = UmsGenderType.ActAsClient;
            // Gender has no default: a section without a value that parses as the role enum throws
            // ConfigurationException.
            if (!configuration.TryGetEnumValue<UmsGenderType>(configSection, "Gender", out genderType))
            {
                throw new ConfigurationException("could not resolve gender from configuration");
            }

            // Missing keys fall back to "localhost" and "8005". Both constructors then check these
            // values, as an address and as a port number.
            string hostName = configuration.GetConfigurationValue(configSection, "HostName", "localhost");
            string port = configuration.GetConfigurationValue(configSection, "HostPort", "8005");

            return CreateTcpMedia(hostName, port, genderType);
        }

        #region IUmsMediaFactory Members

        public IUmsMedia Create(string hostName, string hostPort, UmsGenderType gender)
        {
            return UmsTcpFactory.CreateTcpMedia(hostName, hostPort, gender);
        }

        public IUmsMedia Create(IConfiguration configuration, string configSection)
        {
            return UmsTcpFactory.CreateTcpMedia(configuration, configSection);
        }

        #endregion
    }
}
