/*
 * Reads and writes per-unit power-monitoring values kept in a remote EP data service, where each
 * unit's data is one JSON string-to-string dictionary keyed by serial number and part number.
 * Every public method first resolves the service address from the model plugin's options, then
 * reads the unit's PartNumber and SerialNumber from the TestStand UUT object and creates an
 * EPDataClient for that address. Updates are read-modify-write: the stored JSON is fetched,
 * deserialized, overlaid with the non-empty new values, serialized again and saved. The read
 * methods deserialize the same payload and look up fixed keys, and ReadPowerTimes converts the
 * strings that one of them returns into seconds. None of these methods throws: outcomes come back
 * as a bool that is true on failure, plus an errorCode and errorMsg.
 */
using NationalInstruments.TestStand.Interop.API;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;


namespace Torvitec.TSPlugin
{
    public class DatabaseInterface
    {
        #region Constants

        /// <summary>
        /// Used whenever the model plugin's Database_Address option is empty.
        /// </summary>
        private const string DefaultDatabaseAddress = "net.tcp://localhost:9030/";

        /// <summary>
        /// Reference point for the seconds-since-epoch conversions, with Kind set to Utc so that
        /// subtracting a UTC time gives a true elapsed span.
        /// </summary>
        private static readonly DateTime UtcEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        #endregion Constants

        #region Enumerations

        /// <summary>
        /// Only two values are named here; other failures set errorCode to -1001 or to the HResult
        /// of a caught exception.
        /// </summary>
        public enum ErrorCodes : int
        {
            NoError = 0,
            /// <summary>
            /// Set by the timestamp overload of ReadDatabaseFile when the service returns no data
            /// for the part/serial pair.
            /// </summary>
            UutNotFound = -1
        } // enum ErrorCodes

        #endregion Enumerations

        #region Methods

        #region Public Methods

        /// <summary>
        /// Returns the last power-down time as seconds since the UTC epoch and the last power-up
        /// duration as a double, both 0.0 when not stored. The bool passed back is the value from
        /// ReadDatabaseFile, which is true on failure, and it is also true when parsing throws.
        /// </summary>
        public static bool ReadPowerTimes(PropertyObject uut, PropertyObject modelPlugin, bool createIfMissing, out double lastPowerDownTimeUtcSeconds, out double lastPowerUpDuration, out int errorCode, out string errorMsg)
        {
            // Read Plugin Specific database name from Pluggin's Model or from UUT paramters (from Main.seq).
            bool success = false;
            errorCode = (int)ErrorCodes.NoError;
            errorMsg = string.Empty;
            string lastPowerDownTimeString = string.Empty;
            string lastPowerUpDurationString = string.Empty;

            lastPowerDownTimeUtcSeconds = 0.0;
            lastPowerUpDuration = 0.0;
            System.DateTime dateTime = UtcEpoch;

            try
            {
                // Uses the createIfMissing overload; on its failure the out strings stay empty and
                // both numeric results remain 0.0.
                success = ReadDatabaseFile(uut, modelPlugin, createIfMissing, out lastPowerDownTimeString, out lastPowerUpDurationString, out errorCode, out errorMsg);
                // The sentinel text must match the string ReadDatabaseFile writes when the key is
                // absent, or parsing would be attempted on it and throw.
                if (!lastPowerDownTimeString.Equals(string.Empty) && !lastPowerDownTimeString.Equals("Last Power Down Time not found"))
                {
                    // Parsing uses en-US rules, so "3/4/2024 10:00:00 AM" means March 4. A string
                    // with no offset parses as unspecified kind, and ToUniversalTime then treats
                    // it as local time before the epoch offset is computed.
                    dateTime = System.DateTime.Parse(lastPowerDownTimeString, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                    lastPowerDownTimeUtcSeconds = ToSecondsSinceUtcEpoch(dateTime.ToUniversalTime());
                }
                if (!lastPowerUpDurationString.Equals(string.Empty) && !lastPowerUpDurationString.Equals("Last Power Up Duration not found"))
                {
                    lastPowerUpDuration = System.Convert.ToDouble(lastPowerUpDurationString);
                }
            }
            catch (Exception ex)
            {
                // Reports failure in the same form as ReadDatabaseFile (true means failed), with
                // the exception's HResult and message.
                success = true;
                errorCode = ex.HResult;
                errorMsg = ex.Message;
            } //try - catch
            return success;
        } // ReadPowerTimes()

        /// <summary>
        /// Merges the given values into the unit's stored plugin data and saves it. It returns
        /// false on success and true on any failure.
        /// </summary>
        public static bool UpdateDatabaseFile(PropertyObject uut, PropertyObject modelPlugin, string timeStamp, string lastPowerDownTime, string lastPowerUpDuration, string timeRemaining, string cumulativeRunTime, out int errorCode, out string errorMsg)
        {
            // The flag is returned as is on every error path and negated only at the final return.
            bool failed = true; // assume update failed, then change to false after successful test.
            
            errorCode = (int)ErrorCodes.NoError;
            
            errorMsg = string.Empty;
            
            string partNumber;
            string serialNumber;
            
            // Starts empty so that a unit with no stored data gets a new dictionary holding only
            // the values passed in.
            Dictionary<string, string> UutPluginDataDictionary = new Dictionary<string, string>();
            string UutPluginData = string.Empty;

            try
            {
                // Read Plugin Specific database name from Pluggin's Model or from UUT paramters (from Main.seq).
                string dataBaseAddress = GetDatabaseAddress(modelPlugin);

                // Don't attempt to save UUT Plugin data unless Part and Serial numbers are non-empty
                partNumber = uut.GetValString("PartNumber", (int)PropertyOptions.PropOption_CaseInsensitive);
                serialNumber = uut.GetValString("SerialNumber", (int)PropertyOptions.PropOption_CaseInsensitive);

                // Checked before any service call; without both numbers the save is refused with
                // code -1001.
                if ((!string.IsNullOrEmpty(partNumber)) && (!string.IsNullOrEmpty(serialNumber)))
                {
                    // Get the existing UUT Plugin Data from EP Services
                    TALSADEX.Data.Client.EPDataClient EPClient = new TALSADEX.Data.Client.EPDataClient(dataBaseAddress, ".");
                    UutPluginData = EPClient.GetPluginData(serialNumber, partNumber);

                    // UUT Plugin data has already been save in DB for this serial number just update it
                    if (!string.IsNullOrEmpty(UutPluginData))
                    {
                        // Keys already stored, including ones this class never writes, are kept
                        // and saved back unchanged.
                        UutPluginDataDictionary = Deserialize(UutPluginData);
                    }

                    //  Set new values
                    if (!string.IsNullOrEmpty(lastPowerDownTime))
                    {
                        UutPluginDataDictionary["PowerMonitor_LastPowerDownTime"] = lastPowerDownTime;
                    }

                    if (!string.IsNullOrEmpty(lastPowerUpDuration))
                    {
                        UutPluginDataDictionary["PowerMonitor_LastPowerUpDuration"] = lastPowerUpDuration;
                    }

                    if (!string.IsNullOrEmpty(timeStamp))
                    {
                        UutPluginDataDictionary["PowerMonitor_TimeStamp"] = timeStamp;
                    }

                    if (!string.IsNullOrEmpty(timeRemaining))
                    {
                        UutPluginDataDictionary["PowerMonitor_TimeRemaining"] = timeRemaining;
                    }

                    if (!string.IsNullOrEmpty(cumulativeRunTime))
                    {
                        UutPluginDataDictionary["PowerMonitor_CumulativeRunTime"] = cumulativeRunTime;
                    }

                    // The whole dictionary is rewritten in one save, so two concurrent updates for
                    // the same unit could overwrite each other's changes.
                    UutPluginData = Serialize(UutPluginDataDictionary);


                    // Save the new UUT Plugin Data to EP Services
                    EPClient.SavePluginData(serialNumber, partNumber, UutPluginData);
                }
                else
                {
                    errorCode = -1001;
                    errorMsg = "Saving UUT plugin data requires a Part Number and a Serial Number.";
                    return failed;
                }
            }
            catch (NullReferenceException Ex)
            {
                // Any NullReferenceException raised in the try block gets this connection message,
                // whatever its source.
                errorCode = Ex.HResult;
                errorMsg = "The EPTS: EP Data Services are not running.  The plugin cannot connect to the EP service; " + Ex.Message;
                return failed;
            }
            catch (Exception ex)
            {
                errorCode = ex.HResult;
                errorMsg = ex.Message;
                return failed;
            } //try - catch

            return !failed;
        } // UpdateDatabaseFile()

        //
        // Methods: ReadDatabaseFile()
        //
        #region string Overloads - timeStamp,  ...

        public static bool ReadDatabaseFile(PropertyObject uut, PropertyObject modelPlugin, out string timeStamp, out string lastPowerDownTime,
                                            out string lastPowerUpDuration, out string timeRemaining, out string cumulativeRunTime,
                                            out int errorCode, out string errorMsg)
        {
            // Reads all five power-monitor fields and returns false on success and true on
            // failure. TimeStamp, TimeRemaining and CumulativeRunTime are required, while the two
            // power values fall back to sentinel text.
            bool readFailed = true;

            errorCode = (int)ErrorCodes.NoError;

            errorMsg = string.Empty;
            timeStamp = string.Empty;
            lastPowerDownTime = string.Empty;
            lastPowerUpDuration = string.Empty;
            timeRemaining = string.Empty;
            cumulativeRunTime = string.Empty;

            string partNumber;
            string serialNumber;

            Dictionary<string, string> UutPluginDataDictionary = new Dictionary<string, string>();
            string UutPluginData = string.Empty;

            try
            {
                // Read Plugin Specific database name from Pluggin's Model or from UUT paramters (from Main.seq).

                string dataBaseAddress = GetDatabaseAddress(modelPlugin);

                // Read the UUT's Part Number and Serial Number from the UUT
                partNumber = uut.GetValString("PartNumber", (int)PropertyOptions.PropOption_CaseInsensitive);
                serialNumber = uut.GetValString("SerialNumber", (int)PropertyOptions.PropOption_CaseInsensitive);

                // Get the UUT Plugin Data from EP Services.  
                TALSADEX.Data.Client.EPDataClient EPClient = new TALSADEX.Data.Client.EPDataClient(dataBaseAddress, ".");
                UutPluginData = EPClient.GetPluginData(serialNumber, partNumber);

                // If there is no UUT Plugin data stored for this combination of Part Number and Serial Number, report it as not found.
                if (string.IsNullOrEmpty(UutPluginData))
                {
                    // An empty or null payload counts as an unknown unit, not as a service error.
                    errorCode = (int)ErrorCodes.UutNotFound;
                    errorMsg = "UUT not found in database: part number = " + partNumber + ", serial number = " + serialNumber;
                    return readFailed;
                }

                // The keys looked up below are the same keys UpdateDatabaseFile writes.
                UutPluginDataDictionary = Deserialize(UutPluginData);
                // READ THE UUT Plugin Data
                //  TimeStamp
                if (!UutPluginDataDictionary.TryGetValue("PowerMonitor_TimeStamp", out timeStamp))
                {
                    // A missing required key is thrown and caught below, so the outs are only
                    // partly filled. Values read before the missing key keep their text, and the
                    // out for the missing key is left null by TryGetValue.
                    throw new Exception("PowerMonitor_TimeStamp entry not found in database");
                }
                // LastPowerDownTime
                if (!UutPluginDataDictionary.TryGetValue("PowerMonitor_LastPowerDownTime", out lastPowerDownTime))
                {
                    // Same sentinel that ReadPowerTimes checks for, so a missing value becomes 0.0
                    // there.
                    lastPowerDownTime = "Last Power Down Time not found";
                }
                // LastPowerUpDuration
                if (!UutPluginDataDictionary.TryGetValue("PowerMonitor_LastPowerUpDuration", out lastPowerUpDuration))
                {
                    lastPowerUpDuration = "Last Power Up Duration not found";
                }
                // TimeRemaining
                if (!UutPluginDataDictionary.TryGetValue("PowerMonitor_TimeRemaining", out timeRemaining))
                {
                    throw new Exception("PowerMonitor_TimeRemaining entry not found in database");
                }
                //  CumulativeRunTime
                if (!UutPluginDataDictionary.TryGetValue("PowerMonitor_CumulativeRunTime", out cumulativeRunTime))
                {
                    throw new Exception("PowerMonitor_CumulativeRunTime entry not found in database");
                }
            }
            catch (NullReferenceException Ex)
            {
                // The errorCode comes from the exception's HResult, not from ErrorCodes.
                errorCode = Ex.HResult;
                errorMsg = "The EPTS: EP Data Services are not running.  The plugin cannot connect to the EP service; " + Ex.Message;
                return readFailed;
            }
            catch (Exception ex)
            {
                errorCode = ex.HResult;
                errorMsg = ex.Message;
                return readFailed;
            } // try - catch
            return !readFailed;
        } // ReadDatabaseFile()

        #endregion string Overloads - timeStamp, 

        /// <summary>
        /// Overload used by ReadPowerTimes. It reads only the two power values, using the keys
        /// Power_TestCount_LastPowerDownTime and PowerCycleWaitTime_LastPowerUpDuration, and the
        /// createIfMissing argument does not change what the method does.
        /// </summary>
        public static bool ReadDatabaseFile(PropertyObject uut, PropertyObject modelPlugin, bool createIfMissing,
                                            out string lastPowerDownTime, out string lastPowerUpDuration, out int errorCode, out string errorMsg)
        {
            bool readFailed = true;

            errorCode = (int)ErrorCodes.NoError;

            errorMsg = string.Empty;
            lastPowerDownTime = string.Empty;
            lastPowerUpDuration = string.Empty;

            Dictionary<string, string> UutPluginDataDictionary = new Dictionary<string, string>();
            string partNumber = string.Empty;
            string serialNumber = string.Empty;
            
            try
            {
                // Read Plugin Specific database name from Pluggin's Model or from UUT paramters (from Main.seq).

                string dataBaseAddress = GetDatabaseAddress(modelPlugin);

                // Read the UUT's Part Number and Serial Number from the UUT
                partNumber = uut.GetValString("PartNumber", (int)PropertyOptions.PropOption_CaseInsensitive);
                serialNumber = uut.GetValString("SerialNumber", (int)PropertyOptions.PropOption_CaseInsensitive);

                // Get the UUT Plugin Data from EP Services.  
                TALSADEX.Data.Client.EPDataClient EPClient = new TALSADEX.Data.Client.EPDataClient(dataBaseAddress, ".");
                string UutPluginData = EPClient.GetPluginData(serialNumber, partNumber);

                // Unlike the other overload, there is no empty check before deserializing. An
                // empty or null payload makes this call throw, and the generic catch reports it as
                // a failure.
                UutPluginDataDictionary = Deserialize(UutPluginData);
                // READ THE UUT
                // LastPowerDownTime
                if (!UutPluginDataDictionary.TryGetValue("Power_TestCount_LastPowerDownTime", out lastPowerDownTime))
                {
                    // Absent keys give sentinel strings, not a failure, so a unit with no stored
                    // power data still returns false (success).
                    lastPowerDownTime = "Last Power Down Time not found";
                }
                // LastPowerUpDuration
                if (!UutPluginDataDictionary.TryGetValue("PowerCycleWaitTime_LastPowerUpDuration", out lastPowerUpDuration))
                {
                    lastPowerUpDuration = "Last Power Up Duration not found";
                }
            }
            catch (NullReferenceException Ex)
            {
                errorCode = Ex.HResult;
                errorMsg = "The EPTS: EP Data Services are not running.  The pugin cannot connect to the EP service; " + Ex.Message;
                return readFailed;
            }
            catch (Exception ex)
            {
                errorCode = ex.HResult;
                errorMsg = ex.Message;
                return readFailed;
            } // try - catch
            return !readFailed;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Inverse of ToSecondsSinceUtcEpoch: 90 gives 1970-01-01 00:01:30 UTC.
        /// </summary>
        private static DateTime FromSecondsSinceUtcEpoch(double seconds)
        {
            return UtcEpoch.AddSeconds(seconds);
        } // FromSecondsSinceUtcEpoch()
        /// <summary>
        /// Expects a UTC value. For example, 1970-01-02 00:00 UTC gives 86400.0, and times before
        /// the epoch give negative results.
        /// </summary>
        private static double ToSecondsSinceUtcEpoch(DateTime dateTime)
        {
            return dateTime.Subtract(UtcEpoch).TotalSeconds;
        } // ToSecondsSinceUtcEpoch()

        /// <summary>
        /// Reads PluginSpecific.Options.Database_Address from the model plugin object; a null or
        /// empty value falls back to the default address.
        /// </summary>
        private static string GetDatabaseAddress(PropertyObject modelPlugin)
        {
            const string propertyName = "PluginSpecific.Options.Database_Address";
            string databaseAddress = modelPlugin.GetValString(propertyName, 0);
            if (!string.IsNullOrEmpty(databaseAddress))
                return databaseAddress;
                    
            return DefaultDatabaseAddress;
        } // GetDatabaseAddress()

        private static string Serialize(Dictionary<string, string> data)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // DataContractJsonSerializer writes a dictionary as an array of Key/Value objects,
                // so {"A":"1"} becomes [{"Key":"A","Value":"1"}]. Deserialize expects this same
                // form.
                new DataContractJsonSerializer(typeof(Dictionary<string, string>)).WriteObject(ms, data);
                byte[] jsonBytes = ms.ToArray();
                return Encoding.UTF8.GetString(jsonBytes, 0, jsonBytes.Length);
            }
        } // Serialize()

        private static Dictionary<string, string> Deserialize(string json)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json));
            // The serializer reads the Key/Value array form that Serialize writes. Input that is
            // not valid JSON in that form throws, and each public method catches and reports it.
            Dictionary<string, string> deserializedData = new DataContractJsonSerializer(data.GetType()).ReadObject(ms) as Dictionary<string, string>;
            ms.Close();
            return deserializedData;
        } // Deserialize()
        #endregion Private Methods
        #endregion Methods
    } // class DatabaseInterface
} // namespace Torvitec.TSPlugin
