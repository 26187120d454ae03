using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;

namespace ZennoVex.Nimbus
{
	// ReSharper disable UnusedTypeParameter
	/// <summary>
	/// Represents errors that occur when a driver attribute has an invalid value.
	/// </summary>
	/// <typeparam name="TAttr">The driver attribute type doing the validation.</typeparam>
	[Serializable]
	[SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors")]
	public class DriverAttributeValidationException<TAttr> : Exception // ReSharper restore UnusedTypeParameter
	{
		/// <summary>
		/// Key of the Data entry that holds the formatted message. Exception.Data is serialized
		/// with the exception, so the text survives the serialization constructor, which restores
		/// nothing else.
		/// </summary>
		private const string Messagekey = "message";

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DriverAttributeValidationException{TAttr}"/>
		/// class.
		/// </summary>
		public DriverAttributeValidationException()
			: this((Exception) null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DriverAttributeValidationException{TAttr}"/>
		/// class.
		/// </summary>
		/// <param name="innerException">The exception that was the cause of this exception.</param>
		public DriverAttributeValidationException(Exception innerException)
			: this(String.Empty, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DriverAttributeValidationException{TAttr}"/>
		/// class.
		/// </summary>
		/// <param name="targetName">The name of the driver entity containing the invalid value.</param>
		/// <param name="validationDetails">
		/// Details about why the validation failed. {0} is composite format placeholder for
		/// <paramref name="args"/>.
		/// </param>
		/// <param name="args">The optional arguments included in the details string.</param>
		public DriverAttributeValidationException(string targetName, string validationDetails, params object[] args)
			: this(targetName, validationDetails, null, args)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DriverAttributeValidationException{TAttr}"/>
		/// class.
		/// </summary>
		/// <param name="targetName">The name of the driver entity containing the invalid value.</param>
		/// <param name="validationDetails">
		/// Details about why the validation failed. {0} is composite format placeholder for
		/// <paramref name="args"/>.
		/// </param>
		/// <param name="innerException">The exception that was the cause of this exception.</param>
		/// <param name="args">The optional arguments included in the details string.</param>
		public DriverAttributeValidationException(string targetName, string validationDetails, Exception innerException, params object[] args)
			: base(String.Empty, innerException)
		{
			// The base message stays empty and the formatted text goes into Data, which Message
			// prefers. Two string arguments bind to this targetName form rather than the message
			// form, because string is the closer match for the second argument.
			Data[Messagekey] = FormatMessage(targetName, validationDetails, args);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DriverAttributeValidationException{TAttr}"/>
		/// class.
		/// </summary>
		/// <param name="message">
		/// A message that describes the cause of the exception. {0} is composite format placeholder
		/// for <paramref name="args"/>.
		/// </param>
		/// <param name="args">The optional arguments included in the message.</param>
		public DriverAttributeValidationException(string message, params object[] args)
			: this(message, (Exception) null, args)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DriverAttributeValidationException{TAttr}"/>
		/// class.
		/// </summary>
		/// <param name="message">
		/// A message that describes the cause of the exception. {0} is composite format placeholder
		/// for <paramref name="args"/>.
		/// </param>
		/// <param name="innerException">The exception that was the cause of this exception.</param>
		/// <param name="args">The optional arguments included in the message.</param>
		public DriverAttributeValidationException(string message, Exception innerException, params object[] args)
			: base(String.Format(CultureInfo.CurrentCulture, message, args), innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DriverAttributeValidationException{TAttr}"/>
		/// class.
		/// </summary>
		/// <param name="info">
		/// The <see cref="SerializationInfo"/> that holds the serialized object data about the
		/// exception being thrown.
		/// </param>
		/// <param name="context">
		/// The <see cref="StreamingContext"/> that contains contextual information about the source
		/// or destination.
		/// </param>
		protected DriverAttributeValidationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		#endregion // Constructors

		#region Message Formatting

		/// <summary>
		/// The attribute name is TAttr's type name. Details are formatted with args first, so "{0}
		/// out of range" with args 5 becomes "5 out of range". Only a non-empty result selects the
		/// details resource; an empty result gives the shorter form.
		/// </summary>
		private static string FormatMessage(string targetName, string details, params object[] args)
		{
			string attributeName = typeof (TAttr).Name;
			string formatedDetails = String.Format(CultureInfo.CurrentCulture, details, args);
			if (!String.IsNullOrEmpty(formatedDetails))
			{
				return String.Format(CultureInfo.CurrentCulture,
				                     NclResources.AttributeValidationFailedWithDetails,
				                     attributeName,
				                     targetName,
				                     formatedDetails);
			}
			return String.Format(CultureInfo.CurrentCulture,
			                     NclResources.AttributeValidationFailed,
			                     attributeName,
			                     targetName);
		}

		#endregion // Message Formatting

		#region Message Property

		/// <summary>
		/// Gets a message that describes the current exception.
		/// </summary>
		/// <value>A message that describes the current exception.</value>
		public override string Message
		{
			get
			{
				// Only the targetName constructors store this entry. The other constructors leave
				// it absent, so the message given to the base class is returned.
				string message = (string) Data[Messagekey];
				return message ?? base.Message;
			}
		}

		#endregion // Message Property
	}
}
