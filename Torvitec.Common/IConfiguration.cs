namespace Torvitec.Common
{
    /// <summary>
    /// Configuration values read by section and key; the library's caller supplies the
    /// implementation.
    /// </summary>
    public interface IConfiguration
    {
        bool TryGetEnumValue<T>(string section, string key, out T value) where T : struct;

        string GetConfigurationValue(string section, string key, string defaultValue);
    }
}
