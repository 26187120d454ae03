// Stand-in for the instrument call-logging client and its producer adapters, the part that
// CallLoggingHelper calls. No logging consumer is configured here: the adapters report logging as
// disabled for every source and pass nothing on. Own code, written from CallLoggingHelper's calls.
using System;
using System.Collections.Generic;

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

namespace Syrario.Instruments.Logging.Adapters.FunctionCalls
{
    using Syrario.Instruments.Logging.Client;

    /// <summary>
    /// Hands function-call records to the configured consumers; none is configured here.
    /// </summary>
    public class ProducerAdapter
    {
        public bool IsFunctionCallLoggingEnabled(string source)
        {
            return false;
        }

        public bool IsFunctionReturnLoggingEnabled(string source)
        {
            return false;
        }

        public void ConfigureEnumTranslationForConsumers(LoggingDataEnumTranslationConfiguration configuration, string source)
        {
        }

        public void NotifyConsumers(LoggingDataFunctionCall data, string source)
        {
        }

        public void NotifyConsumers(LoggingDataFunctionReturn data, string source)
        {
        }

        public void Shutdown()
        {
        }
    }
}

namespace Syrario.Instruments.Logging.Adapters.Messaging
{
    /// <summary>
    /// Hands message records to the configured consumers; none is configured here.
    /// </summary>
    public class ProducerAdapter
    {
        public bool IsMessageLoggingEnabled(string source)
        {
            return false;
        }

        public void NotifyConsumers(string message, string source)
        {
        }
    }
}
