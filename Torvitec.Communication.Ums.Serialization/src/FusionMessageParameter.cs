/*
 * Wraps one named, typed parameter as a Parameter XElement with Name, Type, Units and Value
 * children, and converts values into and out of that form. The public constructor and the Value
 * setter both go through SetParameter. For strings and primitives it picks a Type tag and writes
 * the value as text; any other object is serialized with DataContractSerializer into a CDATA Value
 * stamped with its type name. Parse goes the other way: it adopts an existing Parameter element,
 * and ParseParameterValue rebuilds the value from the Type tag, using TypeCache to find the CLR
 * type of an xml payload. Every property reads and writes the element held in _xml, so it must
 * exist before any property is touched; the constructors and the OnDeserializing hook create it.
 */
#define CODE_ANALYSIS

using System;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using Torvitec.Logging;

namespace Torvitec.Communication.Ums.Serialization
{
    // This class accomplishes three objectives:
    //  1.  It establishes a set of simple types (string, int, float, double, bool) that
    //      are fairly cross-platform and legacy, and
    //  2.  It provides for the ability to pass arbitrary structures to and from the server, and
    //  3.  It keeps the message format simple.

    [Serializable]
    [DataContract]
    public class FusionMessageParameter : IUmsMessageParameter
    {
        #region Private fields

        /// <summary>
        /// At most one of these typed fields is set by each SetParameter call. Narrow types share a
        /// wider field: sbyte and short go into _intParam, and byte, char and ushort go into
        /// _uintParam, while their Type tag keeps the original type.
        /// </summary>
        private string _stringParam;
        private bool? _boolParam;
        private uint? _uintParam;
        private int? _intParam;
        private long? _int64Param;
        private ulong? _uint64Param;
        private float? _floatParam;
        private double? _doubleParam;

        /// <summary>
        /// Holds the XML text of a non-primitive value, including the type attribute SetParameter
        /// adds to its root. This is the same text that goes into the CDATA section of the Value
        /// child.
        /// </summary>
        private string _serializedParam;

        #endregion

        // This may be a dumb thing to do, but we don't care about namespaces.
        private static readonly XmlSerializerNamespaces _nameSpaces;
        /// <summary>
        /// Shared by every SerializeValue call. It gives ASCII output with no XML declaration, so
        /// the written text parses straight back as a single element.
        /// </summary>
        private static readonly System.Xml.XmlWriterSettings _writerSettings;

        /// <summary>
        /// Runs once, before the type is first used. It wires up the logger before SerializeValue
        /// can log, and builds the shared writer settings.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static FusionMessageParameter()
        {
            _logger = GetLogger();

            _nameSpaces = new XmlSerializerNamespaces();
            _nameSpaces.Add("", "");

            _writerSettings = new System.Xml.XmlWriterSettings()
            {
                Encoding = System.Text.Encoding.ASCII,
                OmitXmlDeclaration = true,
            };
        }

        /// <summary>
        /// Starts true and is set to true again when SetParameter receives null. GetParameter
        /// returns null for string and non-primitive targets while it is true.
        /// </summary>
        private bool IsNull = true;

        // We need all these cruddy unnused fields to be serializable - but that doesn't mean
        // we need to transmit this junk over the wire.
        #region Xml serialization support (but not really)
        [NonSerialized]
        private XElement _xml;

        private string StringParam
        {
            get { return _stringParam; }
        }

        private bool StringParamSpecified
        {
            get { return (null == _stringParam); }
        }

        /// <summary>
        /// Each typed getter below returns its type's default, 0 or false, when the backing field
        /// is unset. This lets SetParameter pass a plain value to SetElementValue.
        /// </summary>
        private bool BoolParam
        {
            get { return _boolParam ?? default(bool); }
        }

        private bool BoolParamSpecified
        {
            get { return !_boolParam.HasValue; }
        }

        private uint UintParam
        {
            get { return _uintParam ?? default(uint); }
        }

        private bool UintParamSpecified
        {
            get { return (!_uintParam.HasValue); }
        }

        private int IntParam
        {
            get { return _intParam ?? default(int); }
        }

        private bool IntParamSpecified
        {
            get { return (!_intParam.HasValue); }
        }

        private long Int64Param
        {
            get { return _int64Param ?? default(long); }
        }

        private bool Int64ParamSpecified
        {
            get { return (!_int64Param.HasValue); }
        }

        private ulong Uint64Param
        {
            get { return _uint64Param ?? default(ulong); }
        }

        private bool Uint64ParamSpecified
        {
            get { return (!_uint64Param.HasValue); }
        }

        private float FloatParam
        {
            get { return _floatParam ?? default(float); }
        }

        private bool FloatParamSpecified
        {
            get { return (!_floatParam.HasValue); }
        }

        private double DoubleParam
        {
            get { return _doubleParam ?? default(double); }
        }

        private bool DoubleParamSpecified
        {
            get { return (!_doubleParam.HasValue); }
        }

        private string SerializedParam
        {
            get { return _serializedParam; }
        }

        private bool SerializedParamSpecified
        {
            get { return (null == _serializedParam); }
        }
        #endregion

        #region Parameter types
        // These four properties are the core of the "Parameter" metadata that the Param
        // element expects to have.

        private object _parameterValue;

        /// <summary>
        /// Reading throws NullReferenceException when the element has no Name child, for example
        /// after Parse of an element without one. Setting null removes the child, because
        /// SetElementValue deletes the element for a null value.
        /// </summary>
        [DataMember(Order = 1)]
        public string Name
        {
            get { return _xml.Element("Name").Value; }
            set { _xml.SetElementValue("Name", value); }
        }

        [DataMember(Order = 2)]
        public string Type
        {
            // Like Name, this getter throws when the Type child is missing. ParseParameterValue
            // reads it on every Parse, so a parsed element must carry a Type.
            get { return _xml.Element("Type").Value; }
            set { _xml.SetElementValue("Type", value); }
        }

        [DataMember(Order = 3)]
        public string Units
        {
            // Unlike Name and Type, the explicit string conversion returns null when there is no
            // Units child, so a missing unit reads as null instead of throwing.
            get { return (string)_xml.Element("Units"); }
            set { _xml.SetElementValue("Units", value); }
        }

        /// <summary>
        /// The setter goes through SetParameter, which also overwrites Type to match the value's
        /// runtime type. A Type set earlier is therefore replaced whenever the value is non-null.
        /// </summary>
        [DataMember(Order = 4)]
        public object Value
        {
            get { return _parameterValue; }
            set { SetParameter(value); }
        }
        #endregion

        /// <summary>
        /// Returns the live element, not a copy, so changes made through it show up in Name, Type,
        /// Units and Value.
        /// </summary>
        internal XElement Xml
        {
            get { return _xml; }
        }

        // Conversion functions
        private static XElement SerializeValue(object parameter)
        {
            // The serializer is built for the runtime type, so a derived object is written under
            // its own data contract rather than a base type's.
            var dcs = new System.Runtime.Serialization.DataContractSerializer(parameter.GetType());
            var xmlStr = new System.Text.StringBuilder();
            using (var xw = System.Xml.XmlWriter.Create(xmlStr, _writerSettings))
            {
                try
                {
                    // Failures are logged and then rethrown unchanged. Callers of SetParameter and
                    // of the public constructor therefore see the original serializer exception.
                    dcs.WriteObject(xw, parameter);
                }
                catch (Exception ex) // Catch ALL exceptions.
                {
                    _logger.WarnException(ex, ex.Message);
                    throw;
                }

                // Flushes before reading the builder, so the writer's buffered output is included
                // in the text that is parsed.
                xw.Flush();
                // Parses the text back into an element so SetParameter can add the type attribute
                // to its root before storing it.
                return XElement.Parse(xmlStr.ToString());
            }
        }

        /// <summary>
        /// Takes the target type from the caller, so no TypeCache lookup is needed. GetParameter
        /// uses it with the stored serialized text.
        /// </summary>
        private static object DeserializeValue(string xml, Type paramType)
        {
            var xElement = XElement.Parse(xml);
            return DeserializeValue(xElement, paramType);
        }

        /// <summary>
        /// Looks the type up first by the type attribute SetParameter adds, which is the full type
        /// name. If that fails, it tries the element's local name, which is the data-contract root
        /// name. It returns null instead of throwing when neither lookup gives a type.
        /// </summary>
        private static object DeserializeValue(XElement xml)
        {
            XAttribute attributeNode = xml.Attribute("type");
            Type paramType = null;
            if (null != attributeNode)
            {
                paramType = TypeCache.GetExpectedType(attributeNode.Value);
            }

            if (null == paramType)
            {
                paramType = TypeCache.GetExpectedType(xml.Name.LocalName);
            }

            if (null == paramType)
            {
                return null;
            }

            return DeserializeValue(xml, paramType);
        }

        /// <summary>
        /// ReadObject requires the root element to match the data contract of paramType. A
        /// different root makes the serializer throw.
        /// </summary>
        private static object DeserializeValue(XElement xml, Type paramType)
        {
            var dcs = new System.Runtime.Serialization.DataContractSerializer(paramType);
            using (var reader = xml.CreateReader())
            {
                return dcs.ReadObject(reader);
            }
        }

        // Private constructor prevents use without an XElement.
        private FusionMessageParameter()
        {
        }

        /// <summary>
        /// DataContract deserialization does not run constructors, so this hook creates the empty
        /// Parameter element before the DataMember setters run. Without it, the Name, Type, Units
        /// and Value setters would hit a null _xml.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            _xml = new XElement("Parameter");
        }

        /// <summary>
        /// The order of steps matters: _xml must exist before the setters run, and SetParameter
        /// runs last. For example, ("Speed", "double", "m/s", 3) ends with Type "int", because the
        /// boxed 3 is an int. With a null value the given type is kept and no Value child is
        /// written.
        /// </summary>
        public FusionMessageParameter(string name, string type, string units, object value)
        {
            _xml = new XElement("Parameter");
            Name = name;
            Type = type;
            Units = units;
            SetParameter(value);
        }

        /// <summary>
        /// Accepts the element name in any letter case. It keeps the caller's element rather than a
        /// copy, so later property sets edit the caller's tree. Any other element name throws
        /// ArgumentException.
        /// </summary>
        internal static FusionMessageParameter Parse(XElement xml)
        {
            FusionMessageParameter redirParam = new FusionMessageParameter();
            if (xml.Name.LocalName.Equals("Parameter", StringComparison.OrdinalIgnoreCase))
            {
                redirParam._xml = xml;
                redirParam.ParseParameterValue();
            }
            else
            {
                throw new ArgumentException("Not a parameter xml element");
            }

            return (redirParam);
        }

        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        private void SetParameter(object parameter)
        {
            // The raw object is stored first, so Value returns exactly what was passed whichever
            // branch follows.
            _parameterValue = parameter;
            if (null == parameter)
            {
                IsNull = true;
                // Removes the Value child entirely. ParseParameterValue later reads a missing
                // Value as null.
                _xml.SetElementValue("Value", null);
                return;
            }


            // An is-check on a value type matches only that exact boxed type. So a boxed short
            // skips the int branch and lands in its own branch, which picks the Type tag.
            if (parameter is string)
            {
                _stringParam = parameter as string;
                Type = "string";
                _xml.SetElementValue("Value", StringParam);
            }
            else if (parameter is bool)
            {
                _boolParam = (bool)parameter;
                Type = "bool";
                _xml.SetElementValue("Value", BoolParam);
            }
            else if (parameter is int)
            {
                _intParam = (int)parameter;
                Type = "int";
                _xml.SetElementValue("Value", IntParam);
            }
            else if (parameter is uint)
            {
                _uintParam = (uint)parameter;
                Type = "uint";
                _xml.SetElementValue("Value", UintParam);
            }
            else if (parameter is float)
            {
                _floatParam = (float)parameter;
                Type = "float";
                _xml.SetElementValue("Value", FloatParam);
            }
            else if (parameter is double)
            {
                _doubleParam = (double)parameter;
                Type = "double";
                _xml.SetElementValue("Value", DoubleParam);
            }
            else if (parameter is sbyte)
            {
                // Signed narrow types are widened into _intParam but keep their own tag. That lets
                // ParseParameterValue parse them back to sbyte or short.
                _intParam = (sbyte)parameter;
                Type = "sbyte";
                _xml.SetElementValue("Value", IntParam);
            }
            else if (parameter is byte)
            {
                _uintParam = (byte)parameter;
                Type = "byte";
                _xml.SetElementValue("Value", UintParam);
            }
            else if (parameter is char)
            {
                // A char is written as its numeric code, for example 'A' becomes 65. This matches
                // the ushort parse in ParseParameterValue.
                _uintParam = (char)parameter;
                Type = "char";
                _xml.SetElementValue("Value", UintParam);
            }
            else if (parameter is short)
            {
                _intParam = (short)parameter;
                Type = "short";
                _xml.SetElementValue("Value", IntParam);
            }
            else if (parameter is ushort)
            {
                _uintParam = (ushort)parameter;
                Type = "ushort";
                _xml.SetElementValue("Value", UintParam);
            }
            else if (parameter is long)
            {
                _int64Param = (long)parameter;
                Type = "long";
                _xml.SetElementValue("Value", Int64Param);
            }
            else if (parameter is ulong)
            {
                _uint64Param = (ulong)parameter;
                Type = "ulong";
                _xml.SetElementValue("Value", Uint64Param);
            }
            else
            {
                // Every other type, including decimal, DateTime and user structures, is written as
                // XML by DataContractSerializer.
                var sValue = SerializeValue(parameter);
                // Stamps the full type name on the root, so DeserializeValue(XElement) can find
                // the type without a hint from the caller.
                sValue.Add(new XAttribute("type", parameter.GetType().FullName));
                _serializedParam = sValue.ToString();
                Type = "xml";
                var valueElement = _xml.Element("Value");
                // The serialized XML is kept as CDATA text, and an existing Value is replaced
                // rather than appended, so there is a single Value child. ParseParameterValue only
                // accepts a non-primitive value whose first node is CDATA.
                if (null == valueElement)
                {
                    _xml.Add(new XElement("Value", new XCData(SerializedParam)));
                }
                else
                {
                    valueElement.ReplaceWith(new XElement("Value", new XCData(SerializedParam)));
                }
            }
        }

        private XElement GetXmlValue()
        {
            XElement xElement;
            if (StringParamSpecified)
            {
                xElement = new XElement("Value", StringParam);
            }
            else if (BoolParamSpecified)
            {
                xElement = new XElement("Value", BoolParam);
            }
            else if (IntParamSpecified)
            {
                xElement = new XElement("Value", IntParam);
            }
            else if (UintParamSpecified)
            {
                xElement = new XElement("Value", UintParam);
            }
            else if (FloatParamSpecified)
            {
                xElement = new XElement("Value", FloatParam);
            }
            else if (DoubleParamSpecified)
            {
                xElement = new XElement("Value", DoubleParam);
            }
            else if (Int64ParamSpecified)
            {
                xElement = new XElement("Value", Int64Param);
            }
            else if (Uint64ParamSpecified)
            {
                xElement = new XElement("Value", Uint64Param);
            }
            else // (SerializedParamSpecified)
            {
                xElement = new XElement("Value", new XCData(SerializedParam));
            }

            return xElement;
        }

        private void ParseParameterValue()
        {
            // A missing Value child, as written for null, gives a null value.
            XElement valueNode = _xml.Element("Value");
            if (valueNode == null) { _parameterValue = null; return; }
            // The tag is compared in lower case, so "Int" and "int" parse the same way. The
            // aliases bool/boolean and int/integer share a branch.
            switch (Type.ToLower())
            {
                case "string":
                    // Value returns the element's text, so an empty Value element gives an empty
                    // string, not null.
                    _parameterValue = valueNode.Value;
                    return;

                case "bool":
                case "boolean":
                    // bool.Parse accepts True or False in any case and throws FormatException on
                    // anything else. The lowercase "true" that SetElementValue writes for a bool
                    // parses.
                    _parameterValue = bool.Parse(valueNode.Value);
                    return;

                case "int":
                case "integer":
                    _parameterValue = int.Parse(valueNode.Value);
                    return;

                case "uint":
                    _parameterValue = uint.Parse(valueNode.Value);
                    return;

                case "float":
                    // XmlConvert reads the invariant XML form that SetElementValue wrote, such as
                    // 1.5 or INF. The result therefore does not depend on the current culture's
                    // decimal separator.
                    _parameterValue = System.Xml.XmlConvert.ToSingle(valueNode.Value);
                    return;

                case "double":
                    _parameterValue = System.Xml.XmlConvert.ToDouble(valueNode.Value);
                    return;

                case "sbyte":
                    _parameterValue = sbyte.Parse(valueNode.Value);
                    return;

                case "byte":
                    _parameterValue = byte.Parse(valueNode.Value);
                    return;

                case "char":
                    // Parses the numeric code written by SetParameter and casts it back, for
                    // example 65 becomes 'A'. A number above 65535 throws OverflowException.
                    _parameterValue = (char)ushort.Parse(valueNode.Value);
                    return;

                case "short":
                    _parameterValue = short.Parse(valueNode.Value);
                    return;

                case "ushort":
                    _parameterValue = ushort.Parse(valueNode.Value);
                    return;

                case "long":
                    _parameterValue = long.Parse(valueNode.Value);
                    return;

                case "ulong":
                    _parameterValue = ulong.Parse(valueNode.Value);
                    return;

                default:
                    // Any other tag, normally "xml", is accepted only when the first child node is
                    // CDATA. An unknown tag with plain text falls through to the
                    // InvalidCastException below.
                    if (valueNode.FirstNode != null && System.Xml.XmlNodeType.CDATA == valueNode.FirstNode.NodeType)
                    { // we have an xml value CDATA node.
                        // The CDATA text is the serialized root with its type attribute, parsed
                        // back into an element.
                        var xElement = XElement.Parse(valueNode.Value); // otherwise we should assume it's a structure.
                        // This sets null when TypeCache resolves no type from the attribute or the
                        // element name.
                        _parameterValue = DeserializeValue(xElement);
                        return;
                    }
                    break;
            }

            throw new InvalidCastException("A CDATA section is expected if the type is not primitive");
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private object GetParameter(Type parameterType)
        {
            object returnValue = null;
            if (parameterType.IsPrimitive)
            {
                if (parameterType == typeof(bool) && BoolParamSpecified)
                {
                    returnValue = BoolParam;
                }
                else if (parameterType == typeof(byte) && UintParamSpecified)
                {
                    returnValue = (byte)UintParam;
                }
                else if (parameterType == typeof(sbyte) && IntParamSpecified)
                {
                    returnValue = (sbyte)IntParam;
                }
                else if (parameterType == typeof(char) && UintParamSpecified)
                {
                    returnValue = (char)UintParam;
                }
                else if (parameterType == typeof(short) && IntParamSpecified)
                {
                    returnValue = (short)IntParam;
                }
                else if (parameterType == typeof(ushort) && UintParamSpecified)
                {
                    returnValue = (ushort)UintParam;
                }
                else if (parameterType == typeof(int) && IntParamSpecified)
                {
                    returnValue = IntParam;
                }
                else if (parameterType == typeof(uint) && UintParamSpecified)
                {
                    returnValue = UintParam;
                }
                else if (parameterType == typeof(long) && Int64ParamSpecified)
                {
                    returnValue = Int64Param;
                }
                else if (parameterType == typeof(ulong) && Uint64ParamSpecified)
                {
                    returnValue = Uint64Param;
                }
                else if (parameterType == typeof(float) && FloatParamSpecified)
                {
                    returnValue = FloatParam;
                }
                else if (parameterType == typeof(double) && DoubleParamSpecified)
                {
                    returnValue = DoubleParam;
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            else if (parameterType == typeof(string))
            {
                if (IsNull)
                {
                    returnValue = null;
                }
                else if (!StringParamSpecified)
                {
                    throw new InvalidCastException("String parameter was not specified");
                }
                else
                {
                    returnValue = StringParam;
                }
            }
            else if (IsNull)
            {
                returnValue = null;
            }
            else if (SerializedParamSpecified)
            {
                returnValue = DeserializeValue(SerializedParam, parameterType);
            }
            else
            {
                throw new InvalidCastException();
            }

            return returnValue;
        }

        private string GetStringValue()
        {
            if (StringParamSpecified)
            {
                return StringParam;
            }
            if (BoolParamSpecified)
            {
                return BoolParam.ToString();
            }
            if (IntParamSpecified)
            {
                return IntParam.ToString();
            }
            if (UintParamSpecified)
            {
                return UintParam.ToString();
            }
            if (FloatParamSpecified)
            {
                return FloatParam.ToString();
            }
            if (DoubleParamSpecified)
            {
                return DoubleParam.ToString();
            }
            if (Int64ParamSpecified)
            {
                return Int64Param.ToString();
            }
            if (Uint64ParamSpecified)
            {
                return Uint64Param.ToString();
            }
            return SerializedParam;
        }

        #region Logging
        private static ILogger _logger;
        /// <summary>
        /// Subscribes to FusionLogManager.Changed, so the field is reassigned with each new logger.
        /// It returns the field's value at the moment the static constructor calls it.
        /// </summary>
        private static ILogger GetLogger()
        {
            FusionLogManager.Changed += (l) => _logger = l.GetLogger();
            return _logger;
        }
        #endregion
    }
}
