/*
 * Stores the same last power-down time and last power-up duration as CSVReaderWriter, but in a
 * data service reached through EPDataClient. Each unit's data is a JSON-encoded string dictionary
 * keyed by serial and part number. ReadPowerTimes calls ReadDatabaseFile and converts the strings
 * to numbers. The two Log methods pass one value to UpdateDatabaseFile, which reads the current
 * dictionary, sets one key and saves the whole dictionary back. The service address comes from the
 * plugin options passed as modelPlugin. Every public method returns true on failure and false on
 * success, with errorCode and errorMsg taken from the exception.
 */
using TALSADEX.Data.Client;
using NationalInstruments.TestStand.Interop.API;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Text;
using System.IO;

namespace TSPlugin
{
    public class DatabaseInterface
{
    /// <summary>
    /// Returns true on failure. The down time is parsed with en-US rules and converted to UTC
    /// seconds since the Unix epoch. An empty or absent value leaves that output at 0. The duration
    /// is parsed with the current culture, which matches LogPowerUpDuration formatting it with a
    /// plain ToString().
    /// </summary>
    public static bool ReadPowerTimes(PropertyObject uut, PropertyObject modelPlugin, Boolean createIfMissing, out double lastPowerDownTimeUtcSeconds, out double lastPowerUpDuration, out int errorCode, out string errorMsg)
    {
        // return value
        Boolean powerFail = false;

        errorCode = 0;
        errorMsg = string.Empty;

        String powerDownTime = string.Empty;
        String powerUpDuration = string.Empty;

        lastPowerDownTimeUtcSeconds = 0;
        lastPowerUpDuration = 0;
        DateTime lastPowerDownDateTime = UtcEpoch.ToUniversalTime();

        try
        {
            powerFail = ReadDatabaseFile(uut, modelPlugin, createIfMissing, out powerDownTime, out powerUpDuration, out errorCode, out errorMsg);

            if (!powerDownTime.Equals(string.Empty))
            {
                lastPowerDownDateTime = DateTime.Parse(powerDownTime, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                lastPowerDownTimeUtcSeconds = ToSecondsSinceUtcEpoch(lastPowerDownDateTime.ToUniversalTime());
            }

            if (!powerUpDuration.Equals(string.Empty))
            {
                lastPowerUpDuration = Convert.ToDouble(powerUpDuration);
            }
        }
        catch (Exception ex)
        {
            powerFail = true;
            errorCode = ex.HResult;
            errorMsg = ex.Message;
        }

        return powerFail;
    }

    public static bool LogPowerDownTime(PropertyObject uut, PropertyObject modelPlugin, Boolean createIfMissing, double lastPowerDownTimeUtc, out int errorCode, out string errorMsg)
    {
        errorCode = 0;
        errorMsg = string.Empty;

        // The stored value is the current local time in the en-US general pattern, which
        // ReadPowerTimes parses with the same culture.
        string lastPowerDownTime = DateTime.Now.ToString("G", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));

        return UpdateDatabaseFile(uut, modelPlugin, createIfMissing, lastPowerDownTime, "", out errorCode, out errorMsg);

    }

    public static bool LogPowerUpDuration(PropertyObject uut, PropertyObject modelPlugin, Boolean createIfMissing, double lastPowerUpDuration, out int errorCode, out string errorMsg)
    {
        errorCode = 0;
        errorMsg = string.Empty;

        // Formatted with the current culture, and ReadPowerTimes parses it the same way, so writer
        // and reader need the same culture settings.
        return UpdateDatabaseFile(uut, modelPlugin, createIfMissing, "", lastPowerUpDuration.ToString(), out errorCode, out errorMsg);
    }

    /// <summary>
    /// Returns true on failure. powerFail starts true, so each catch returns it unchanged and only
    /// a completed try returns false. When part or serial is empty, nothing is read or saved and
    /// the call still reports success. Keys this method does not set are kept, because the whole
    /// stored dictionary is read, updated and saved back.
    /// </summary>
    public static Boolean UpdateDatabaseFile(PropertyObject uut, PropertyObject modelPlugin, Boolean createIfMissing, string lastPowerDownTime, string lastPowerUpDuration, out int errorCode, out string errorMsg)
    {
        Boolean powerFail = true;

        errorCode = 0;
        errorMsg = string.Empty;

        Dictionary<string, string> existingData = new Dictionary<string, string>();
        string updatedData = string.Empty;

        try
        {
            string epdServer = GetDatabaseAddress(modelPlugin);

            string uutPart = uut.GetValString("PartNumber", (int)PropertyOptions.PropOption_CaseInsensitive);
            string uutSerial = uut.GetValString("SerialNumber", (int)PropertyOptions.PropOption_CaseInsensitive);

            if (!string.IsNullOrEmpty(uutPart) && !string.IsNullOrEmpty(uutSerial))
            {
                EPDataClient client = new EPDataClient(epdServer, ".");

                // An empty result means nothing is stored for this unit yet, so the update starts
                // from an empty dictionary.
                string currentData = client.GetPluginData(uutSerial, uutPart);
                if (!string.IsNullOrEmpty(currentData))
                {
                    existingData = Deserialize(currentData);
                }

                if (!string.IsNullOrEmpty(lastPowerDownTime))
                {
                    // These key names must match the ones ReadDatabaseFile looks up.
                    existingData["Power_TestCount_LastPowerDownTime"] = lastPowerDownTime;
                }

                if (!string.IsNullOrEmpty(lastPowerUpDuration))
                {
                    existingData["PowerCycleWaitTime_LastPowerUpDuration"] = lastPowerUpDuration;
                }

                //Write the updated data back to the database
                updatedData = Serialize(existingData);
                client.SavePluginData(uutSerial, uutPart, updatedData);
            }
        }
        catch (NullReferenceException ex)
        {
            // Any NullReferenceException raised in the try is reported as the data service not
            // running, followed by the exception text.
            errorCode = ex.HResult;
            errorMsg = "The EPTS: EP Data Services are not running.  The plugin cannot connect to the EP service; " + ex.Message;
            return powerFail;
        }
        catch (Exception ex)
        {
            errorCode = ex.HResult;
            errorMsg = ex.Message;
            return powerFail;
        }

        return ! powerFail;
    }

    /// <summary>
    /// Returns true on failure, using the same powerFail inversion as UpdateDatabaseFile. Missing
    /// keys or no stored data give empty strings. Unlike UpdateDatabaseFile, it calls the service
    /// without first checking part and serial for empty.
    /// </summary>
    public static Boolean ReadDatabaseFile(PropertyObject uut, PropertyObject modelPlugin, Boolean createIfMissing, out string lastPowerDownTime, out string lastPowerUpDuration, out int errorCode, out string errorMsg)
    {
        Boolean powerFail = true;
        errorCode = 0;
        errorMsg = string.Empty;
        lastPowerDownTime = string.Empty;
        lastPowerUpDuration = string.Empty;

        try
        {
            string epdServer = GetDatabaseAddress(modelPlugin);

            string uutPart = uut.GetValString("PartNumber", (int)PropertyOptions.PropOption_CaseInsensitive);
            string uutSerial = uut.GetValString("SerialNumber", (int)PropertyOptions.PropOption_CaseInsensitive);

            EPDataClient client = new EPDataClient(epdServer, ".");

            string currentData = client.GetPluginData(uutSerial, uutPart);
            Dictionary<string, string> existingData = string.IsNullOrEmpty(currentData) ? new Dictionary<string, string>() : Deserialize(currentData);

            // Retrieve the values by key
            if (!existingData.TryGetValue("Power_TestCount_LastPowerDownTime", out lastPowerDownTime))
            {
                // TryGetValue sets the out value to null on a miss, so it is reset to empty for
                // callers that compare with string.Empty.
                lastPowerDownTime = string.Empty;
            }

            if (!existingData.TryGetValue("PowerCycleWaitTime_LastPowerUpDuration", out lastPowerUpDuration))
            {
                lastPowerUpDuration = string.Empty;
            }
        }
        catch (NullReferenceException ex)
        {
            errorCode = ex.HResult;
            errorMsg = "The EPTS: EP Data Services are not running.  The pugin cannot connect to the EP service; " + ex.Message;
            return powerFail;
        }
        catch (Exception ex)
        {
            errorCode = ex.HResult;
            errorMsg = ex.Message;
            return powerFail;
        }

        return !powerFail;
    }

    private static DateTime FromSecondsSinceUtcEpoch(double seconds)
    {
        return UtcEpoch.AddSeconds(seconds);
    }

    private static double ToSecondsSinceUtcEpoch(DateTime dateTime)
    {
        return dateTime.Subtract(UtcEpoch).TotalSeconds;
    }

    private static readonly DateTime UtcEpoch = new DateTime(year: 1970, month: 1, day: 1, 0, 0, 0, DateTimeKind.Utc);

    private enum CsvField
    {
        PartNumber,
        SerialNumber,
        LastPowerDownTime,
        LastPowerUpDuration,
    }

    /// <summary>
    /// Reads PluginSpecific.Options.Database_Address from the plugin's options; an empty value
    /// falls back to a fixed local TCP endpoint.
    /// </summary>
    private static string GetDatabaseAddress(PropertyObject modelPlugin)
    {
        //Read the Address of the Database from the plugin options
        //Call it epdServer for compatibility
        string settingName = "PluginSpecific.Options.Database_Address";
        string epdServer = modelPlugin.GetValString(settingName, 0);
        if (!string.IsNullOrEmpty(epdServer))
        {
            return epdServer;
        }

        //Default connection address
        return "net.tcp://localhost:9030/";
    }

    /// <summary>
    /// DataContractJsonSerializer writes a Dictionary&lt;string, string&gt; as an array of
    /// Key/Value objects, so a dictionary holding a = 1 becomes [{"Key":"a","Value":"1"}]. The
    /// bytes are then decoded as UTF-8 to give the stored string.
    /// </summary>
    private static string Serialize(Dictionary<string, string> data)
    {
        using (var stream = new MemoryStream())
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(Dictionary<string, string>));
            serializer.WriteObject(stream, data);
            var bytes = stream.ToArray();
            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }
    }

    /// <summary>
    /// Expects the Key/Value array format that Serialize produces. The as cast yields null if the
    /// result is not a string dictionary.
    /// </summary>
    private static Dictionary<string, string> Deserialize(string json)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        var ms = new MemoryStream(Encoding.UTF8.GetBytes(json));
        DataContractJsonSerializer ser = new DataContractJsonSerializer(dict.GetType());
        Dictionary<string, string> result = ser.ReadObject(ms) as Dictionary<string, string>;
        ms.Close();
        return result;
    }
    }
}
