/*
 * Keeps a per-unit record of the last power-down time and the last power-up duration in a CSV file
 * next to the executing assembly. Each record is keyed by the unit's PartNumber and SerialNumber
 * properties. ReadPowerTimes wraps ReadCsvFile and turns the stored strings into numbers.
 * LogPowerDownTime and LogPowerUpDuration each pass one value to UpdateCsvFile, which rewrites the
 * whole file with that column changed. Both paths find the file through GetCsvFilePath, which
 * creates it with a header row on first use. Every public method returns true on failure and false
 * on success, and copies the exception's HResult and message into errorCode and errorMsg.
 */
using NationalInstruments.TestStand.Interop.API;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using Microsoft.VisualBasic.FileIO;
using System.Globalization;

namespace TSPlugin
{
    public class CSVReaderWriter
{
    /// <summary>
    /// Returns true on failure. The down time is parsed with en-US rules, which match how
    /// LogPowerDownTime writes it, then converted to UTC seconds since the Unix epoch. An empty
    /// stored field leaves that output at 0. A parse error is caught here and also reports failure,
    /// even when the file read itself succeeded.
    /// </summary>
    public static bool ReadPowerTimes(PropertyObject uut, Boolean createIfMissing, out double lastPowerDownTimeUtcSeconds, out double lastPowerUpDuration, out int errorCode, out string errorMsg)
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
            powerFail = ReadCsvFile(uut, createIfMissing, out powerDownTime, out powerUpDuration, out errorCode, out errorMsg);

            if (!powerDownTime.Equals(string.Empty))
            {
                lastPowerDownDateTime = DateTime.Parse(powerDownTime, CultureInfo.CreateSpecificCulture("en-US"));
                lastPowerDownTimeUtcSeconds = ToSecondsSinceUtcEpoch(lastPowerDownDateTime.ToUniversalTime());
            }

            if (!powerUpDuration.Equals(string.Empty))
            {
                // Invariant culture matches the format LogPowerUpDuration writes, so a value such
                // as 12.5 reads back the same under any machine culture.
                lastPowerUpDuration = Convert.ToDouble(powerUpDuration, CultureInfo.InvariantCulture);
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

    public static bool LogPowerDownTime(PropertyObject uut, Boolean createIfMissing, double lastPowerDownTimeUtc, out int errorCode, out string errorMsg)
    {
        errorCode = 0;
        errorMsg = string.Empty;

        // The stored value is the current local time in the en-US general pattern, a short date
        // followed by a long time.
        string lastPowerDownTime = DateTime.Now.ToString("G", CultureInfo.CreateSpecificCulture("en-US"));

        // An empty duration tells UpdateCsvFile to leave that column as it is.
        return UpdateCsvFile(uut, createIfMissing, lastPowerDownTime, "", out errorCode, out errorMsg);

    }

    public static bool LogPowerUpDuration(PropertyObject uut, Boolean createIfMissing, double lastPowerUpDuration, out int errorCode, out string errorMsg)
    {
        errorCode = 0;
        errorMsg = string.Empty;

        return UpdateCsvFile(uut, createIfMissing, "", lastPowerUpDuration.ToString(CultureInfo.InvariantCulture), out errorCode, out errorMsg);
    }

    /// <summary>
    /// Reads every row and replaces the power-down and/or power-up column of each row whose part
    /// and serial match (ordinal, case-insensitive), then writes all rows back. An empty string for
    /// either value leaves that column untouched. With no match, createIfMissing appends a new row
    /// holding the given values. Otherwise an exception reports the unit as not found, and the
    /// catch turns it into a true (failure) result.
    /// </summary>
    public static Boolean UpdateCsvFile(PropertyObject uut, Boolean createIfMissing, string lastPowerDownTime, string lastPowerUpDuration, out int errorCode, out string errorMsg)
    {
        Boolean powerFail = false;
        Boolean uutFound = false;

        errorCode = 0;
        errorMsg = string.Empty;

        try
        {
            string csvFilePath = GetCsvFilePath();
            string uutPart = uut.GetValString("PartNumber", (int)PropertyOptions.PropOption_CaseInsensitive);
            string uutSerial = uut.GetValString("SerialNumber", (int)PropertyOptions.PropOption_CaseInsensitive);

            List<string> allLines = new List<string>();
            using (TextFieldParser reader = new TextFieldParser(csvFilePath))
            {
                reader.SetDelimiters(new string[] { "," });
                while (!reader.EndOfData)
                {
                    string[] readFields = reader.ReadFields();
                    if (readFields[(int)CsvField.PartNumber].Equals(uutPart, StringComparison.OrdinalIgnoreCase) && readFields[(int)CsvField.SerialNumber].Equals(uutSerial, StringComparison.OrdinalIgnoreCase))
                    {
                        uutFound = true;
                        if (!lastPowerDownTime.Equals(string.Empty))
                        {
                            readFields[(int)CsvField.LastPowerDownTime] = lastPowerDownTime;
                        }

                        if (!lastPowerUpDuration.Equals(string.Empty))
                        {
                            readFields[(int)CsvField.LastPowerUpDuration] = lastPowerUpDuration;
                        }
                    }
                    // Rows are rebuilt from their parsed fields, so the header and the
                    // non-matching rows are written back too. A row with fewer than four fields
                    // throws on the index above, which aborts the update before anything is
                    // written.
                    string readLine = string.Join(",", readFields);
                    allLines.Add(readLine);
                }
                reader.Dispose();
                reader.Close();
            }

            // The file is rewritten before the append below, so a newly created row lands after
            // all existing rows.
            File.WriteAllLines(csvFilePath, allLines);
            if (!uutFound && createIfMissing)
            {
                File.AppendAllText(csvFilePath, uutPart + "," + uutSerial + "," + lastPowerDownTime + "," + lastPowerUpDuration + "\r\n");
            }
            else if (!uutFound)
            {
                throw new Exception("UUT P/N: " + uutPart + " S/N:" + uutSerial + ", Not Found in: " + csvFilePath);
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

    private static DateTime FromSecondsSinceUtcEpoch(double seconds)
    {
        return UtcEpoch.AddSeconds(seconds);
    }

    /// <summary>
    /// Subtracts the epoch and returns the total seconds; one minute past the epoch gives 60. Pass
    /// a UTC value, because DateTime subtraction ignores DateTimeKind.
    /// </summary>
    private static double ToSecondsSinceUtcEpoch(DateTime dateTime)
    {
        return dateTime.Subtract(UtcEpoch).TotalSeconds;
    }

    /// <summary>
    /// Scans the whole file; if several rows match, the values of the last one are returned. When
    /// no row matches and createIfMissing is set, a row with the part, the serial and empty time
    /// fields is appended. In that case both outputs stay empty.
    /// </summary>
    public static Boolean ReadCsvFile(PropertyObject uut, Boolean createIfMissing, out string lastPowerDownTime, out string lastPowerUpDuration, out int errorCode, out string errorMsg)
    {
        Boolean powerFail = false;
        errorCode = 0;
        errorMsg = string.Empty;
        Boolean uutFound = false;

        lastPowerDownTime = string.Empty;
        lastPowerUpDuration = string.Empty;

        try
        {
            string csvFilePath = GetCsvFilePath();

            string uutPart = uut.GetValString("PartNumber", (int)PropertyOptions.PropOption_CaseInsensitive);
            string uutSerial = uut.GetValString("SerialNumber", (int)PropertyOptions.PropOption_CaseInsensitive);
            using (TextFieldParser reader = new TextFieldParser(csvFilePath))
            {
                reader.SetDelimiters(new string[] { "," });

                while (!reader.EndOfData)
                {
                    string[] readFields = reader.ReadFields();
                    if (readFields[(int)CsvField.PartNumber].Equals(uutPart, StringComparison.OrdinalIgnoreCase) && readFields[(int)CsvField.SerialNumber].Equals(uutSerial, StringComparison.OrdinalIgnoreCase))
                    {
                        uutFound = true;
                        lastPowerDownTime = readFields[(int)CsvField.LastPowerDownTime];
                        lastPowerUpDuration = readFields[(int)CsvField.LastPowerUpDuration];
                    }
                }

                reader.Dispose();
                reader.Close();
            }


            if (!uutFound && createIfMissing)
            {
                File.AppendAllText(csvFilePath, uutPart + "," + uutSerial + "," + lastPowerDownTime + "," + lastPowerUpDuration + "\r\n");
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

    private static readonly DateTime UtcEpoch = new DateTime(year: 1970, month: 1, day: 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Column positions in each CSV row, in the same order as the header that GetCsvFilePath
    /// writes.
    /// </summary>
    private enum CsvField
    {
        PartNumber,
        SerialNumber,
        LastPowerDownTime,
        LastPowerUpDuration,
    }

    /// <summary>
    /// Builds the path by removing the module file name from the assembly location, which leaves
    /// its directory with a trailing separator. A file that does not exist yet is created and given
    /// the header line.
    /// </summary>
    private static String GetCsvFilePath()
    {

        string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
        string moduleName = System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.Name;

        string csvFilePath = path.Replace(moduleName, "") + "UutLastPowerDown.csv";

        if (!File.Exists(csvFilePath))
        {
            FileStream fs = File.Create(csvFilePath);
            fs.Dispose();
            fs.Close();

            File.WriteAllText(csvFilePath, "PartNumber,SerialNumber,LastPowerDownTime,LastPowerUpDuration (seconds)\r\n");
        }

        return csvFilePath;
    }
    }
}
