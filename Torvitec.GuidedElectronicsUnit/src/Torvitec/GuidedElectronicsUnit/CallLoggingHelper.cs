/*
 * Funnels function-call, function-return and message logging for this assembly through one shared
 * instance that holds a call adapter and a message adapter, both queried and notified under one
 * source name. FunctionStart and FunctionEnd each check whether their kind of logging is on, take
 * a timestamp, turn name/value argument pairs into typed logging parameters and pass the record to
 * the call adapter, while Message does the same for plain text. The first time a parameter list is
 * built, an enum map is loaded from an embedded XML resource and handed to the call adapter, so
 * consumers can show enum values by name. ConvertToLoggingData serializes each value into a type
 * tag and a byte buffer, with separate handling for arrays, enums and scalars.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Syrario.Instruments.Logging.Adapters.FunctionCalls;
using Syrario.Instruments.Logging.Client;

namespace Torvitec.GuidedElectronicsUnit
{
    /// <summary>
    /// All public logging members are static and work through s_helper; the constructor is private
    /// and is called only from the static constructor, so this code creates just one instance.
    /// </summary>
    public class CallLoggingHelper : IDisposable
    {
        /// <summary>
        /// Passed with every enable check and every notification, so both adapters are asked about,
        /// and notified for, the same source.
        /// </summary>
        private static string s_source = " Torvitec.GuidedElectronicsUnit";
        private static CallLoggingHelper s_helper = null;
        private ProducerAdapter _callAdapter;
        private Syrario.Instruments.Logging.Adapters.Messaging.ProducerAdapter _messageAdapter;
        /// <summary>
        /// Set once the enum map has been handed to the call adapter, so later parameter lists skip
        /// reading the resource again.
        /// </summary>
        private bool _enumHandlerRegistered;

        /// <summary>
        /// Runs before the first static member is used and creates the shared instance that every
        /// static method dereferences.
        /// </summary>
        static CallLoggingHelper()
        {
            if (s_helper != null)
            {
                return;
            }

            s_helper = new CallLoggingHelper();
        }

        private CallLoggingHelper()
        {
            _callAdapter = new Syrario.Instruments.Logging.Adapters.FunctionCalls.ProducerAdapter();
            _messageAdapter = new Syrario.Instruments.Logging.Adapters.Messaging.ProducerAdapter();
        }

        /// <summary>
        /// True when any one of the three kinds of logging is on, so a caller can test it before
        /// building argument arrays.
        /// </summary>
        public static bool IsLoggingEnabled()
        {
            return s_helper._callAdapter.IsFunctionCallLoggingEnabled(s_source)
                || s_helper._callAdapter.IsFunctionReturnLoggingEnabled(s_source)
                || s_helper._messageAdapter.IsMessageLoggingEnabled(s_source);
        }

        /// <summary>
        /// Reads the embedded enum map and configures the call adapter's enum translation for this
        /// source. A missing resource leaves strm null and a load failure is caught; in either case
        /// the configuration is still built from whatever the document holds, and the flag is set,
        /// so the resource is not read again.
        /// </summary>
        private static void RegisterEnumHandler()
        {
            if (s_helper._enumHandlerRegistered)
            {
                return;
            }

            var strm = typeof(CallLoggingHelper).Assembly.GetManifestResourceStream(@"Torvitec.GuidedElectronicsUnit.CallLoggingEnumMap.xml");
            XmlDocument xmlDocument = new XmlDocument();

            try
            {
                if (strm != null)
                {
                    xmlDocument.Load(strm);
                }
            }
            catch (Exception)
            {
            }

            string enummappings = xmlDocument.OuterXml;

            LoggingDataEnumTranslationConfiguration enumMappings = new LoggingDataEnumTranslationConfiguration(new LoggingTimestamp(), enummappings);
            s_helper._callAdapter.ConfigureEnumTranslationForConsumers(enumMappings, s_source);
            s_helper._enumHandlerRegistered = true;
        }

        /// <summary>
        /// Returns the type tag, the bytes, the enum type name and the element count. A null value
        /// gives Unknown with a null buffer, the name is set only for enums, and the count is set
        /// only for arrays.
        /// </summary>
        private static Tuple<LoggingDataParameterType, byte[], string, int> ConvertToLoggingData(object value)
        {
            LoggingDataParameterType type = LoggingDataParameterType.Unknown;
            string enumTypeName = string.Empty;
            int enumMapArraySize = 0;

            byte[] localBuffer = null;

            if (value == null)
            {
                localBuffer = null;
            }
            else
            {
                Type objType = value.GetType();
                if (objType.IsArray)
                {
                    System.Array vArray = value as System.Array;
                    // Arrays of int or uint are copied as 4-byte Int32 values; bool and double have
                    // their own cases and other element types are logged as text.
                    int elementSize = sizeof(int);
                    Type elementType = objType.GetElementType().UnderlyingSystemType;
                    type = LoggingDataParameterType.Int32;
                    if (elementType == typeof(bool))
                    {
                        elementSize = sizeof(short);
                        type = LoggingDataParameterType.Boolean;
                    }
                    else if (elementType == typeof(double))
                    {
                        elementSize = sizeof(double);
                        type = LoggingDataParameterType.Double;
                    }
                    else if (elementType != typeof(int) && elementType != typeof(uint))
                    {
                        // Other element types are logged as one comma-separated text value.
                        elementSize = 0;
                        type = LoggingDataParameterType.AsciiString;
                    }

                    // For text arrays elementSize is 0, so this allocates an empty buffer that the
                    // text branch below replaces.
                    localBuffer = new byte[vArray.Length * elementSize];
                    if (elementType == typeof(bool))
                    {
                        int offset = 0;
                        foreach (object element in vArray)
                        {
                            // Each bool is stored as a two-byte short of 1 or 0, so on a
                            // little-endian machine {true, false} gives the bytes 01 00 00 00.
                            BitConverter.GetBytes((bool)element ? (short)1 : (short)0).CopyTo(localBuffer, offset);
                            offset += elementSize;
                        }
                    }
                    else if (type == LoggingDataParameterType.AsciiString)
                    {
                        List<string> items = new List<string>();
                        foreach (object element in vArray)
                        {
                            items.Add(Convert.ToString(element));
                        }

                        // For example, the string array {"A", "B"} becomes the bytes of "A,B".
                        // Encoding.ASCII replaces any non-ASCII character with '?'.
                        localBuffer = Encoding.ASCII.GetBytes(string.Join(",", items));
                    }
                    else
                    {
                        // int, uint and double arrays are copied as raw memory, so a three-element
                        // int array fills all 12 bytes of the buffer.
                        Buffer.BlockCopy(vArray, 0, localBuffer, 0, localBuffer.Length);
                    }

                    // Recorded for every array, but only non-text arrays use it as the element
                    // count.
                    enumMapArraySize = vArray.Length;
                }
                else if (objType.IsEnum)
                {
                    type = LoggingDataParameterType.Int32;
                    localBuffer = BitConverter.GetBytes((int)value);
                    // The short type name lets consumers look the value up in the enum map
                    // registered by RegisterEnumHandler.
                    enumTypeName = objType.Name;
                }
                else if (objType.UnderlyingSystemType == typeof(int))
                {
                    type = LoggingDataParameterType.Int32;
                    localBuffer = BitConverter.GetBytes((int)value);
                }
                else if (objType.UnderlyingSystemType == typeof(bool))
                {
                    type = LoggingDataParameterType.Boolean;
                    localBuffer = BitConverter.GetBytes((bool)value ? (short)1 : (short)0);
                }
                else if (objType.UnderlyingSystemType == typeof(double))
                {
                    type = LoggingDataParameterType.Double;
                    localBuffer = BitConverter.GetBytes((double)value);
                }
                else if (objType.UnderlyingSystemType == typeof(string))
                {
                    type = LoggingDataParameterType.AsciiString;
                    localBuffer = Encoding.ASCII.GetBytes(value.ToString());
                }
                else
                {
                    // Any other type, such as long or float, is logged as its ToString text.
                    type = LoggingDataParameterType.AsciiString;
                    localBuffer = Encoding.ASCII.GetBytes(value.ToString());
                }
            }

            return new Tuple<LoggingDataParameterType, byte[], string, int>(type, localBuffer, enumTypeName, enumMapArraySize);
        }

        /// <summary>
        /// args alternate name and value: args[0] is a name read with ToString, args[1] is its
        /// value, and so on. With an odd length, reading the last name's value goes past the end
        /// and throws. Int, uint, bool and double arrays become array parameters that carry the
        /// element count; everything else, text arrays included, becomes a single parameter.
        /// </summary>
        private static IList<LoggingDataParameter> CreateParameteList(object[] args)
        {
            // Called on every list build, and the flag turns it into a no-op after the first call.
            RegisterEnumHandler();

            IList<LoggingDataParameter> loggingDataParameters = new List<LoggingDataParameter>();

            for (int parIdx = 0; parIdx < args.Length; parIdx += 2)
            {
                string paraName = args[parIdx].ToString();
                object obj = args[parIdx + 1];

                var tup = ConvertToLoggingData(obj);

                if (obj != null && obj.GetType().IsArray && tup.Item1 != LoggingDataParameterType.AsciiString)
                {
                    var param = new LoggingDataArrayParameter(paraName, tup.Item1, tup.Item4, tup.Item2, tup.Item3);
                    loggingDataParameters.Add(param);
                }
                else
                {
                    var param = new LoggingDataParameter(paraName, tup.Item1, tup.Item2, tup.Item3);
                    loggingDataParameters.Add(param);
                }
            }

            return loggingDataParameters;
        }

        /// <summary>
        /// Logs a call entry named by the type's full name plus functionName. For example,
        /// FunctionStart(typeof(Foo), "Open", "slot", 3) logs one Int32 parameter "slot" = 3 under
        /// Foo's full name followed by ".Open". It returns at once, converting nothing, when call
        /// logging is off.
        /// </summary>
        public static void FunctionStart(Type t, string functionName, params object[] args)
        {
            if (!s_helper._callAdapter.IsFunctionCallLoggingEnabled(s_source))
            {
                return;
            }

            // The timestamp is taken before the arguments are converted, so conversion time is not
            // included in it.
            LoggingTimestamp loggingTimestamp = new LoggingTimestamp();

            var loggingDataParameters = CreateParameteList(args);

            LoggingDataFunctionCall callData = new LoggingDataFunctionCall(t.FullName + "." + functionName, loggingTimestamp, loggingDataParameters);

            s_helper._callAdapter.NotifyConsumers(callData, s_source);
        }

        /// <summary>
        /// Because returnValue is an ordinary optional parameter, the first value after
        /// functionName is taken as the return value, and only the values after it are name/value
        /// pairs of out or ref arguments. A null return value is logged with type Unknown and no
        /// bytes.
        /// </summary>
        public static void FunctionEnd(Type t, string functionName, object returnValue = null, params object[] outOrRefArgs)
        {
            if (!s_helper._callAdapter.IsFunctionReturnLoggingEnabled(s_source))
            {
                return;
            }

            LoggingTimestamp timestamp = new LoggingTimestamp();
            var loggingDataParameters = CreateParameteList(outOrRefArgs);

            var tup = ConvertToLoggingData(returnValue);

            LoggingDataFunctionReturn callData = new LoggingDataFunctionReturn(t.FullName + "." + functionName, timestamp, tup.Item1, tup.Item2, loggingDataParameters, tup.Item3);

            s_helper._callAdapter.NotifyConsumers(callData, s_source);
        }

        /// <summary>
        /// Sends the text unchanged to message consumers, but only when message logging is on for
        /// this source.
        /// </summary>
        public static void Message(string message)
        {
            if (!s_helper._messageAdapter.IsMessageLoggingEnabled(s_source))
            {
                return;
            }
            s_helper._messageAdapter.NotifyConsumers(message, s_source);
        }

        #region IDisposable Support
        private bool _disposedValue;

        /// <summary>
        /// Only an explicit Dispose shuts the call adapter down, while the finalizer path just
        /// clears the shared reference. _disposedValue makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _callAdapter?.Shutdown();
                }

                s_helper = null;

                _disposedValue = true;
            }
        }

        ~CallLoggingHelper()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is skipped after explicit disposal, because its work has already been
            // done.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
