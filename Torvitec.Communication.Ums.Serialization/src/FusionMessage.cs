/*
 * Represents one message both as typed fields and as a live XML document, and keeps the two in
 * step. Each internal Set method writes a field and its matching XElement together. The public
 * setters call the Set methods only on outgoing messages and throw on incoming ones. The
 * four-argument constructor builds a fresh document with a Message root and empty header elements.
 * The XML-string constructor parses a received document, reads the header and parameters back
 * through DecomposeMessage, and then points the element fields at the parsed nodes. The parameter
 * list is the authoritative payload: every read of Xml rebuilds the Parameter elements from it and
 * refreshes the timestamp.
 */
using Torvitec.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace Torvitec.Communication.Ums.Serialization
{
	/// <summary>
	///     Class that implements the <see cref="IUmsMessage" /> interface for the FMS (Fusion Message Serializer).
	/// </summary>
	[DataContract]
	[Serializable]
	public class FusionMessage : IUmsMessage
	{
		/// <summary>
		///     Private member variable to hold the message type.
		/// </summary>
		private UmsMessageType _messageType;

		/// <summary>
		///     Private list to hold the parameters for the message.
		/// </summary>
		private List<IUmsMessageParameter> _parameterList;

		/// <summary>
		/// Keeps _logger in step with FusionLogManager.Changed; the returned value is the field's
		/// own value at the time of the call.
		/// </summary>
		private static ILogger GetLogger()
		{
			FusionLogManager.Changed += l =>
			{
				_logger = l.GetLogger();
			};

			return _logger;
		}

		private static ILogger _logger = GetLogger();

		/// <summary>
		///     Internal accessor to the member variable describing the message direction of the message (Incoming or Outgoing).
		/// </summary>
		internal UmsMessageDirection MessageDirection { get; private set; }

		#region "    Public Methods, Properties"

		/// <summary>
		///     Internal constructor used by the <see cref="FusionMessageSerializer" /> to create an outgoing message.
		/// </summary>
		/// <param name="messageDirection">The direction of the message (Incoming or Outgoing).</param>
		/// <param name="senderName">The name of the sender.</param>
		/// <param name="senderId">The id of the sender.</param>
		internal FusionMessage(UmsMessageDirection messageDirection, string senderName, string senderId)
			: this(messageDirection, senderName, senderId, UmsMessageType.Command)
		{
		}

		private string _messageName = string.Empty;
		private string _messageId = string.Empty;
		private string _senderId = string.Empty;
		private string _senderName = string.Empty;
		private string _timeStamp = string.Empty;
		/// <summary>
		/// Held as text so it can be written into the ETOC element unchanged; the ETOC getter
		/// converts it to a number.
		/// </summary>
		private string _ETOC = "0";

		/// <summary>
		/// The document and the header elements below are excluded from binary serialization. The
		/// XML-string constructor replaces the element fields with nodes from the parsed document
		/// where they exist.
		/// </summary>
		[NonSerialized]
		private XDocument _xmlDocument = new XDocument(new XDeclaration("1.0", "us-ascii", "yes"));

		[NonSerialized]
		private XElement _xmlMessage = new XElement("Message");

		[NonSerialized]
		private XElement _xmlMessageId = new XElement("MessageID");

		[NonSerialized]
		private XElement _xmlSenderId = new XElement("SenderID");

		[NonSerialized]
		private XElement _xmlSenderName = new XElement("SenderName");

		[NonSerialized]
		private XElement _xmlTimestamp = new XElement("TimeStamp");

		[NonSerialized]
		private XElement _xmlEtoc = new XElement("ETOC");

		[NonSerialized]
		private XElement _xmlMessageType = new XElement("MessageType");

		[NonSerialized]
		private XElement _xmlMessageName = new XElement("MessageName");

		[DataMember(Order = 3)]
		public string Name
		{
			get { return _messageName; }
			set
			{
				// Only outgoing messages accept changes; incoming ones log and throw through
				// ThrowException.
				if (MessageDirection == UmsMessageDirection.Outgoing)
					SetMessageName(value);
				else
					ThrowException("Message contents cannot be modified on an 'incoming' message.", null);
			}
		}

		[DataMember(Order = 2)]
		public string MessageId
		{
			get { return _messageId; }
			// Internal setter only; MessageType and Timestamp have no setter at all and change
			// only through the Set methods.
			internal set { SetMessageID(value); }
		}

		[DataMember(Order = 9)]
		public UmsMessageType MessageType
		{
			get { return _messageType; }
		}

		[DataMember(Order = 5)]
		public string SenderId
		{
			get { return _senderId; }
			set
			{
				if (MessageDirection == UmsMessageDirection.Outgoing)
					SetStationID(value);
				else
					ThrowException("Message contents cannot be modified. Message direction is 'incoming'", null);
			}
		}

		[DataMember(Order = 4)]
		public int ETOC
		{
			get
			{
				// Blank text and text that is not a number both read as 0. Text outside the Int32
				// range raises OverflowException, which is not caught here.
				if (string.IsNullOrWhiteSpace(_ETOC))
					return 0;

				int value;
				try
				{
					value = Convert.ToInt32(_ETOC);
				}
				catch (FormatException)
				{
					value = 0;
				}

				return value;
			}
			set
			{
				// Unlike the other setters, this one ignores the value silently on an incoming
				// message instead of throwing.
				if (MessageDirection == UmsMessageDirection.Outgoing)
					SetETOC(Convert.ToString(value));
			}
		}

		[DataMember(Order = 6)]
		public string SenderName
		{
			get { return _senderName; }
			set
			{
				if (MessageDirection == UmsMessageDirection.Outgoing)
					SetStationName(value);
				else
					ThrowException("Message contents cannot be modified. Message direction is 'incoming'", null);
			}
		}

		[DataMember(Order = 7)]
		public string Timestamp
		{
			get { return _timeStamp; }
		}

		public string ToLog()
		{
			// Goes through Xml, so logging a message also rebuilds its Parameter elements and
			// stamps a new timestamp.
			return Xml.ToString();
		}

		/// <summary>
		/// Get parameter in message payload.
		/// </summary>
		/// <param name="name">Name of parameter.</param>
		/// <returns>A reference to the message parameter.</returns>
		public IUmsMessageParameter Parameter(string name)
		{
			// Returns only the first case-insensitive match; ParametersByName returns all of them.
			if (string.IsNullOrWhiteSpace(name))
				throw new ArgumentNullException("name", "Cannot create parameter without a name");

			// Ignore case sensitivity of parameter name
			foreach (var param in _parameterList)
				if (param.Name.ToLower() == name.ToLower())
					return param;

			return null;
		}

		/// <summary>
		/// Get parameter in message payload.
		/// </summary>
		/// <param name="index">Index of parameter.</param>
		/// <returns>A reference to the message parameter.</returns>
		public IUmsMessageParameter Parameter(int index)
		{
			// An out-of-range index gives null instead of throwing.
			if (index >= 0 && index < _parameterList.Count)
			{
				var param = _parameterList[index];
				if (param != null)
					return param;
			}

			return null;
		}

		/// <summary>
		/// Get parameters in message payload by name.
		/// </summary>
		/// <param name="name">Name of parameter.</param>
		/// <returns>List of references to all message parameters matching the given name.</returns>
		public ICollection<IUmsMessageParameter> ParametersByName(string name)
		{
			if (string.IsNullOrWhiteSpace(name))
				throw new ArgumentNullException("name", "Cannot get parameters without a name");

			var paramList = new List<IUmsMessageParameter>();
			paramList.Clear();

			// Ignore case sensitivity of parameter name
			foreach (var param in _parameterList)
				if (param.Name.ToLower() == name.ToLower())
					paramList.Add(param);

			return paramList;
		}

		/// <summary>
		/// Get parameters in message payload by type.
		/// </summary>
		/// <param name="type">Type of parameter.</param>
		/// <returns>List of references to all message parameters matching the given type.</returns>
		public ICollection<IUmsMessageParameter> ParametersByType(string type)
		{
			if (string.IsNullOrWhiteSpace(type))
				throw new ArgumentNullException("type", "Cannot get blank or null parameter types");

			var paramList = new List<IUmsMessageParameter>();
			paramList.Clear();

			// Ignore case sensitivity of parameter type
			foreach (var param in _parameterList)
				if (param.Type.ToLower() == type.ToLower())
					paramList.Add(param);

			return paramList;
		}

		/// <summary>
		/// Get parameters in message payload.
		/// </summary>
		/// <returns>ICollection interface reference (sequence) of parameters.</returns>
		public ICollection<IUmsMessageParameter> Parameters
		{
			// ReadOnlyCollection wraps _parameterList rather than copying it, so later adds and
			// deletes show through the returned collection.
			get
			{
				// Return a readonly copy of the parameter list
				return new System.Collections.ObjectModel.ReadOnlyCollection<IUmsMessageParameter>(_parameterList);
			}
		}

		/// <summary>
		///     Return the value of a specific payload parameter (avoids appearing as type CompositionParameter).
		///     Search for the parameter by specifying the name of the parameter.
		/// </summary>
		/// <param name="name">Name of parameter.</param>
		/// <returns>The value.</returns>
		public object ParameterValue(string name)
		{
			// Null when no parameter has that name; a blank name throws from Parameter.
			var param = Parameter(name);
			if (param != null)
				return param.Value;
			return null;
		}

		/// <summary>
		///     Return the value of a specific payload parameter (avoids appearing as type CompositionParameter).
		///     Search for the parameter by specifying the index of the parameter in the list.
		/// </summary>
		/// <param name="index">Index of parameter.</param>
		/// <returns>The value.</returns>
		public object ParameterValue(int index)
		{
			var param = Parameter(index);
			if (param != null)
				return param.Value;
			return null;
		}

		/// <summary>
		///     Add a UMS Parameter to the current UMS Message (payload).
		/// </summary>
		/// <param name="name">Name of parameter.</param>
		/// <param name="type">Type of parameter.</param>
		/// <param name="units">Units of parameter.</param>
		/// <param name="value">Value of parameter.</param>
		/// <returns>UMS Parameter just created.</returns>
		public IUmsMessageParameter AddParameter(string name, string type, string units, object value)
		{
			// A new FusionMessageParameter is always built, so the list only ever holds that type,
			// which the cast in the Xml getter relies on.
			if (MessageDirection == UmsMessageDirection.Outgoing)
			{
				var param = new FusionMessageParameter(name, type, units, value);
				if (param != null)
				{
					_parameterList.Add(param);
					// Added to the XML at once as well; the next read of Xml would rebuild it from
					// the list regardless.
					_xmlMessage.Add(param.Xml);

					return param;
				}
				return null;
			}
			ThrowException("Message contents cannot be modified. Message direction is 'incoming'", null);
			return null;
		}

		/// <summary>
		/// Add a UMS Parameter to the current UMS Message (payload).
		/// </summary>
		/// <param name="messageParameter">Message parameter.</param>
		/// <returns>Composed message parameter.</returns>
		public IUmsMessageParameter AddParameter(IUmsMessageParameter messageParameter)
		{
			if (messageParameter == null)
				throw new ArgumentNullException("messageParameter", "Cannot add null parameter");

			// Copies the four values into a new parameter, so later changes to the passed object
			// do not reach this message.
			return AddParameter(messageParameter.Name, messageParameter.Type, messageParameter.Units,
				messageParameter.Value);
		}

		/// <summary>
		///     Delete a specific payload parameter.
		/// </summary>
		/// <param name="name">Name of parameter to delete.</param>
		/// <returns>True if successful.</returns>
		public bool DeleteParameter(string name)
		{
			if (string.IsNullOrWhiteSpace(name))
				throw new ArgumentNullException("name", "Cannot delete a null or empty parameter");

			var deleted = false;
			if (MessageDirection == UmsMessageDirection.Outgoing)
			{
				for (var i = 0; i < _parameterList.Count; i++)
					if (_parameterList[i].Name.ToLower() == name.ToLower())
					{
						// Only the list changes here; the matching Parameter elements stay in the
						// XML until Xml is next read.
						_parameterList.RemoveAt(i);
						// Steps back after RemoveAt so the item that shifted into slot i is also
						// checked; every match is removed, not just the first.
						i--;
						deleted = true;
					}
			}
			else
			{
				ThrowException("Message contents cannot be modified on an 'incoming' message.", null);
			}
			return deleted;
		}

		/// <summary>
		///     Delete a specific payload parameter.
		/// </summary>
		/// <param name="index">Index of parameter to delete.</param>
		/// <returns>True if successful.</returns>
		public bool DeleteParameter(int index)
		{
			var deleted = false;
			if (MessageDirection == UmsMessageDirection.Outgoing)
			{
				// An index past the end returns false. A negative index passes this check, and
				// RemoveAt then throws ArgumentOutOfRangeException.
				if (index < _parameterList.Count)
				{
					_parameterList.RemoveAt(index);
					deleted = true;
				}
			}
			else
			{
				ThrowException("Message contents cannot be modified on an 'incoming' message.", null);
			}
			return deleted;
		}

		/// <summary>
		///     Return the count of parameters in the message.
		/// </summary>
		public int ParameterCount
		{
			get { return _parameterList.Count; }
		}

		/// <summary>
		///     Clears the parameters.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public bool ClearParameters()
		{
			// Does not check MessageDirection, so incoming messages can be cleared too; any
			// exception is reported as false.
			try
			{
				_parameterList.Clear();
				// Descendants finds Parameter elements at any depth under the message root.
				var parameterXml = from p in _xmlMessage.Descendants("Parameter") select p;
				parameterXml.Remove();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Check if parameter exists in message payload.
		/// </summary>
		/// <param name="name">Name of parameter.</param>
		/// <returns>Boolean (true if exists).</returns>
		public bool ParameterExists(string name)
		{
			var param = Parameter(name);
			if (param != null)
				return true;

			return false;
		}

		public System.Xml.Linq.XDocument Xml
		{
			get
			{
				// Removes every Parameter element and re-adds one per list entry in list order, so
				// deletions that touched only the list are reflected.
				var parameterXml = from p in _xmlMessage.Descendants("Parameter") select p;
				parameterXml.Remove();
				foreach (FusionMessageParameter param in _parameterList)
					_xmlMessage.Add(param.Xml);

				// Always update timestamp
				SetTimeStamp(DateTimeStamp());

				return _xmlDocument;
			}
		}

		#endregion

		#region "    Private configuration methods"

		/// <summary>
		///     Method to initialize this message with the data from XML message.
		/// </summary>
		/// <param name="xml">XML message to be parsed into this message.</param>
		private void DecomposeMessage(string xml)
		{
			var xmlDoc = System.Xml.Linq.XElement.Parse(xml);

			// Each header value is taken from the first element with that name anywhere under the
			// parsed root.
			SetMessageName(GetStringValue(xmlDoc, "MessageName"));
			SetMessageID(GetStringValue(xmlDoc, "MessageID"));
			// TryParse writes straight into _messageType and leaves the default value when the
			// text does not parse; the element is updated only on success.
			if (Enum.TryParse(GetStringValue(xmlDoc, "MessageType"), out _messageType))
				SetMessageType(_messageType);
			// ETOC is read only for Response messages; other types keep the current ETOC.
			if (_messageType == UmsMessageType.Response)
				SetETOC(GetStringValue(xmlDoc, "ETOC"));
			SetStationID(GetStringValue(xmlDoc, "SenderID"));
			SetStationName(GetStringValue(xmlDoc, "SenderName"));
			SetTimeStamp(GetStringValue(xmlDoc, "TimeStamp"));
			// Ignore other "Header" tags
		}

		private static string GetStringValue(System.Xml.Linq.XElement root, string xName)
		{
			var xmlElement = root.Descendants(xName).FirstOrDefault();
			// FirstOrDefault gives null for a missing element, so reading Value then throws
			// NullReferenceException.
			return xmlElement.Value;
		}

		/// <summary>
		/// Reads header elements that are direct children of the root. A missing element makes
		/// Value throw, and an unknown MessageType name makes Enum.Parse throw; the XML-string
		/// constructor wraps either exception.
		/// </summary>
		private void DecomposeMessage()
		{
			if (_xmlDocument != null)
			{
				var root = _xmlDocument.Root;

				var mn = root.Element("MessageName");
				SetMessageName(mn.Value);

				var mi = root.Element("MessageID");
				SetMessageID(mi.Value);

				var mt = root.Element("MessageType");
				SetMessageType((UmsMessageType)Enum.Parse(typeof(UmsMessageType), mt.Value));

				var se = root.Element("SenderID");
				SetStationID(se.Value);

				var sn = root.Element("SenderName");
				SetStationName(sn.Value);

				var ts = root.Element("TimeStamp");
				SetTimeStamp(ts.Value);

				// The ETOC element is only required for Response messages.
				if (MessageType == UmsMessageType.Response)
				{
					var e = root.Element("ETOC");
					SetETOC(e.Value);
				}

				// Parameters are found at any depth and added through AddComposedParameter. At
				// this point _xmlMessage is still the detached initial element, so their XML is
				// appended there rather than to the parsed root.
				var xmlParameters = root.Descendants("Parameter");
				foreach (var xmlParameter in xmlParameters)
					AddComposedParameter(FusionMessageParameter.Parse(xmlParameter));
			}
		}

		/// <summary>
		///     Internal constructor used by the <see cref="FusionMessageSerializer" /> to create a message from XML.
		/// </summary>
		/// <param name="messageXml">The XML string to create the message from.</param>
		///  <param name="messageDirection">The direction of the message (Incoming or Outgoing).</param>
		/// <param name="senderId">The id of the sender.</param>
		[SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
		internal FusionMessage(string messageXml, UmsMessageDirection messageDirection, string senderId)
		{
			// Created before parsing because DecomposeMessage adds the parsed parameters to it.
			_parameterList = new List<IUmsMessageParameter>();

			try
			{
				// Blank input skips parsing. The message then keeps empty header values, and its
				// document has only the declaration and no root.
				if (!string.IsNullOrWhiteSpace(messageXml))
				{
					_xmlDocument = System.Xml.Linq.XDocument.Parse(messageXml);
					// Runs before the element fields are bound, so its Set calls write into the
					// detached initial elements. Binding then swaps in the parsed nodes, which
					// already hold the same text.
					DecomposeMessage();
					// From here on, header updates and Xml rebuilds act on the parsed document's
					// root.
					_xmlMessage = _xmlDocument.Root;
					_xmlMessageId = BindElement(_xmlMessageId);
					_xmlMessageName = BindElement(_xmlMessageName);
					_xmlMessageType = BindElement(_xmlMessageType);
					_xmlSenderId = BindElement(_xmlSenderId);
					_xmlSenderName = BindElement(_xmlSenderName);
					_xmlTimestamp = BindElement(_xmlTimestamp);
					_xmlEtoc = BindElement(_xmlEtoc);
				}
			}
			catch (Exception e)
			{
				// Any parse or decomposition failure surfaces as a single Exception with the
				// original failure as its inner exception.
				throw new Exception(
					"Fusion Message object could not create XML Document with message contents: " + Environment.NewLine + e.Message, e);
			}

			// Set only after decomposition. For an outgoing message, only the sender id is
			// replaced, and it goes through SetStationID so the field and the element agree.
			MessageDirection = messageDirection;
			if (messageDirection == UmsMessageDirection.Outgoing)
				SetStationID(senderId);
		}

		internal FusionMessage(UmsMessageDirection messageDirection, string senderName, string senderId, UmsMessageType messageType)
		{
			// Attaches the initializer-built Message element as the document root before any value
			// is written.
			_xmlDocument.Add(_xmlMessage);

			_parameterList = new List<IUmsMessageParameter>();

			// Each new message gets a fresh GUID as its MessageID and the current local time as
			// its timestamp.
			var guid = System.Guid.NewGuid();
			SetMessageID(guid.ToString());
			SetTimeStamp(DateTimeStamp());

			SetMessageDirection(messageDirection);

			// Incoming messages built this way leave the sender fields empty and MessageType at
			// its default, ignoring the messageType argument.
			if (messageDirection == UmsMessageDirection.Outgoing)
			{
				SetStationID(senderId);
				SetStationName(senderName);
				SetMessageType(messageType);
			}

			// Fixes the order of the header elements; parameters added later follow ETOC.
			_xmlMessage.Add(_xmlMessageId);
			_xmlMessage.Add(_xmlMessageName);
			_xmlMessage.Add(_xmlMessageType);
			_xmlMessage.Add(_xmlSenderId);
			_xmlMessage.Add(_xmlSenderName);
			_xmlMessage.Add(_xmlTimestamp);
			_xmlMessage.Add(_xmlEtoc);
		}

		private XElement BindElement(XElement detached)
		{
			// Falls back to the detached element when the parsed document lacks that child, for
			// example ETOC. The setters then still have an element to write to, but that element
			// is not part of the document.
			return _xmlMessage.Element(detached.Name) ?? detached;
		}

		/// <summary>
		/// Each Set method updates the backing field and its element together; writing a field
		/// directly would leave the XML stale.
		/// </summary>
		internal void SetMessageName(string messageName)
		{
			_messageName = messageName;
			_xmlMessageName.Value = messageName;
		}

		internal void SetMessageID(string messageId)
		{
			_messageId = messageId;
			_xmlMessageId.Value = messageId;
		}

		internal void SetStationID(string stationId)
		{
			_senderId = stationId;
			_xmlSenderId.Value = stationId;
		}

		internal void SetETOC(string etoc)
		{
			_ETOC = etoc;
			_xmlEtoc.Value = etoc;
		}

		internal void SetStationName(string stationName)
		{
			_senderName = stationName;
			_xmlSenderName.Value = stationName;
		}

		internal void SetTimeStamp(string timeStamp)
		{
			_timeStamp = timeStamp;
			_xmlTimestamp.Value = timeStamp;
		}

		internal void SetMessageType(UmsMessageType messageType)
		{
			_messageType = messageType;
			// Stored as the enum name, which DecomposeMessage parses back.
			_xmlMessageType.Value = messageType.ToString();
		}

		internal void SetMessageDirection(UmsMessageDirection messageDirection)
		{
			MessageDirection = messageDirection;
		}

		[SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
		private static void ThrowException(string message, Exception innerException)
		{
			// Always throws after logging; the inner exception's message is added to the log only
			// when one is given.
			if (innerException != null)
			{
				_logger.Error("FMS threw an exception: '" + message + "'" + Environment.NewLine + "'" + innerException.Message +
							 "'");
				throw new Exception(message, innerException);
			}
			_logger.Error("FMS threw an exception: '" + message + "'");
			throw new Exception(message, innerException);
		}

		private static string MessagePad()
		{
			// The width follows the current culture's default DateTime format.
			var timeStampLength = DateTime.Now.ToString().Length;
			return new string(' ', timeStampLength);
		}

		private static string MessageConvertCRLFs(string message)
		{
			// Indents every line after a line break by MessagePad's width.
			return message.Replace(Environment.NewLine, Environment.NewLine + MessagePad());
		}

		private static string GetIP()
		{
			var strHostName = System.Net.Dns.GetHostName();

			var ipEntry = System.Net.Dns.GetHostEntry(strHostName);
			var localIp = "";

			// Returns the first address the host name resolves to, or an empty string when there
			// is none.
			foreach (var ipa in ipEntry.AddressList)
			{
				localIp = ipa.ToString();
				return localIp;
			}
			return localIp;
		}

		private static string DateTimeStamp()
		{
			DateTime now;

			now = DateTime.Now;

			// Local time with no zone offset: year-month-day, then hour:minute:second:fraction,
			// with seven fraction digits.
			return now.ToString("yyyy-MM-dd-HH:mm:ss:fffffff");
		}

		/// <summary>
		///     Add a UMS Parameter to the current UMS Message (payload).
		/// </summary>
		/// <param name="param">Parameter to add.</param>
		/// <returns>UMS Parameter just added.</returns>
		private IUmsMessageParameter AddComposedParameter(FusionMessageParameter param)
		{
			// Used during decomposition. Unlike AddParameter, it skips the direction check and
			// stores the given instance rather than a copy.
			if (param != null)
			{
				_parameterList.Add(param);
				_xmlMessage.Add(param.Xml);

				return param;
			}
			return null;
		}

		#endregion
	}
}
