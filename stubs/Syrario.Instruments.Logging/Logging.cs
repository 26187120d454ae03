// Stand-in for the instrument call-logging client and its producer adapters, the part that
// CallLoggingHelper calls. One plain consumer is configured by the environment variable
// CALLLOG_OUT, read at each call: while it names a file, call, return and message logging are
// enabled for every source and each record is appended to that file as one line, the values
// decoded from their type tags and bytes; without it logging is disabled and nothing is passed on.
// Own code, written from CallLoggingHelper's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Syrario.Instruments.Logging.Client
{
    public enum LoggingDataParameterType
    {
        Unknown,
        Int32,
        Boolean,
        Double,
        AsciiString
    }

    public class LoggingTimestamp
    {
        public LoggingTimestamp()
        {
            Time = DateTime.Now;
        }

        public DateTime Time { get; private set; }
    }

    public class LoggingDataParameter
    {
        public LoggingDataParameter(string name, LoggingDataParameterType type, byte[] data, string enumTypeName)
        {
            Name = name;
            Type = type;
            Data = data;
            EnumTypeName = enumTypeName;
        }

        public string Name { get; private set; }
        public LoggingDataParameterType Type { get; private set; }
        public byte[] Data { get; private set; }
        public string EnumTypeName { get; private set; }
    }

    public class LoggingDataArrayParameter : LoggingDataParameter
    {
        public LoggingDataArrayParameter(string name, LoggingDataParameterType type, int count, byte[] data, string enumTypeName)
            : base(name, type, data, enumTypeName)
        {
            Count = count;
        }

        public int Count { get; private set; }
    }

    public class LoggingDataFunctionCall
    {
        public LoggingDataFunctionCall(string functionName, LoggingTimestamp timestamp, IList<LoggingDataParameter> parameters)
        {
            FunctionName = functionName;
            Timestamp = timestamp;
            Parameters = parameters;
        }

        public string FunctionName { get; private set; }
        public LoggingTimestamp Timestamp { get; private set; }
        public IList<LoggingDataParameter> Parameters { get; private set; }
    }

    public class LoggingDataFunctionReturn
    {
        public LoggingDataFunctionReturn(string functionName, LoggingTimestamp timestamp, LoggingDataParameterType returnType,
            byte[] returnData, IList<LoggingDataParameter> parameters, string returnEnumTypeName)
        {
            FunctionName = functionName;
            Timestamp = timestamp;
            ReturnType = returnType;
            ReturnData = returnData;
            Parameters = parameters;
            ReturnEnumTypeName = returnEnumTypeName;
        }

        public string FunctionName { get; private set; }
        public LoggingTimestamp Timestamp { get; private set; }
        public LoggingDataParameterType ReturnType { get; private set; }
        public byte[] ReturnData { get; private set; }
        public IList<LoggingDataParameter> Parameters { get; private set; }
        public string ReturnEnumTypeName { get; private set; }
    }

    public class LoggingDataEnumTranslationConfiguration
    {
        public LoggingDataEnumTranslationConfiguration(LoggingTimestamp timestamp, string enumMappings)
        {
            Timestamp = timestamp;
            EnumMappings = enumMappings;
        }

        public LoggingTimestamp Timestamp { get; private set; }
        public string EnumMappings { get; private set; }
    }
}

namespace Syrario.Instruments.Logging.Adapters
{
    using Syrario.Instruments.Logging.Client;

    /// <summary>
    /// The one consumer: the file named by CALLLOG_OUT, one line per record.
    /// </summary>
    internal static class FileConsumer
    {
        private static readonly object s_lock = new object();

        internal static bool Enabled
        {
            get { return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("CALLLOG_OUT")); }
        }

        /// <summary>
        /// The poller thread logs too, so lines are appended one at a time.
        /// </summary>
        internal static void Append(string line)
        {
            lock (s_lock)
            {
                File.AppendAllText(Environment.GetEnvironmentVariable("CALLLOG_OUT"), line + Environment.NewLine);
            }
        }

        /// <summary>
        /// "(name=value, ...)"; an array parameter lists its Count elements.
        /// </summary>
        internal static string Parameters(IList<LoggingDataParameter> parameters)
        {
            return "(" + string.Join(", ", parameters.Select(p => p.Name + "="
                + Value(p.Type, p.Data, p.EnumTypeName, (p as LoggingDataArrayParameter)?.Count ?? -1))) + ")";
        }

        /// <summary>
        /// Decodes the bytes as the helper encodes them: Int32, Boolean as a 2-byte value, Double,
        /// ASCII text; no bytes give null. An enum shows as its type name and integer.
        /// </summary>
        internal static string Value(LoggingDataParameterType type, byte[] data, string enumTypeName, int count = -1)
        {
            if (data == null)
            {
                return "null";
            }

            int size = type == LoggingDataParameterType.Boolean ? 2 : type == LoggingDataParameterType.Double ? 8 : 4;
            if (count >= 0)
            {
                return "[" + string.Join(", ", Enumerable.Range(0, count).Select(i => Element(type, data, i * size))) + "]";
            }

            return string.IsNullOrEmpty(enumTypeName) ? Element(type, data, 0) : enumTypeName + "(" + Element(type, data, 0) + ")";
        }

        private static string Element(LoggingDataParameterType type, byte[] data, int offset)
        {
            switch (type)
            {
                case LoggingDataParameterType.Int32:
                    return BitConverter.ToInt32(data, offset).ToString(CultureInfo.InvariantCulture);
                case LoggingDataParameterType.Boolean:
                    return (BitConverter.ToInt16(data, offset) != 0).ToString();
                case LoggingDataParameterType.Double:
                    return BitConverter.ToDouble(data, offset).ToString("R", CultureInfo.InvariantCulture);
                default:
                    return "\"" + Encoding.ASCII.GetString(data) + "\"";
            }
        }
    }
}

namespace Syrario.Instruments.Logging.Adapters.FunctionCalls
{
    using Syrario.Instruments.Logging.Client;

    /// <summary>
    /// Hands function-call records to the file consumer while CALLLOG_OUT names a file.
    /// </summary>
    public class ProducerAdapter
    {
        public bool IsFunctionCallLoggingEnabled(string source)
        {
            return FileConsumer.Enabled;
        }

        public bool IsFunctionReturnLoggingEnabled(string source)
        {
            return FileConsumer.Enabled;
        }

        /// <summary>
        /// The enum map the helper hands on; the file consumer shows enums as integers.
        /// </summary>
        public LoggingDataEnumTranslationConfiguration EnumTranslation { get; private set; }

        public void ConfigureEnumTranslationForConsumers(LoggingDataEnumTranslationConfiguration configuration, string source)
        {
            EnumTranslation = configuration;
        }

        public void NotifyConsumers(LoggingDataFunctionCall data, string source)
        {
            FileConsumer.Append("call " + data.FunctionName + FileConsumer.Parameters(data.Parameters));
        }

        public void NotifyConsumers(LoggingDataFunctionReturn data, string source)
        {
            FileConsumer.Append("return " + data.FunctionName + FileConsumer.Parameters(data.Parameters) + " = "
                + FileConsumer.Value(data.ReturnType, data.ReturnData, data.ReturnEnumTypeName));
        }

        public void Shutdown()
        {
        }
    }
}

namespace Syrario.Instruments.Logging.Adapters.Messaging
{
    /// <summary>
    /// Hands message records to the file consumer while CALLLOG_OUT names a file.
    /// </summary>
    public class ProducerAdapter
    {
        public bool IsMessageLoggingEnabled(string source)
        {
            return FileConsumer.Enabled;
        }

        public void NotifyConsumers(string message, string source)
        {
            FileConsumer.Append("message " + message);
        }
    }
}
