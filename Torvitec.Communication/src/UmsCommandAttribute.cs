using System;

namespace Torvitec.Communication
{
    /// <summary>
    /// Allowed only on methods, and at most once per method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class UmsCommandAttribute : Attribute
    {
        /// <summary>
        /// Gets the Name of this Control Request Command.
        /// </summary>
        public string CommandName { get; private set; }

        /// <summary>
        /// Whether the command is a standard stateful initiating command. A
        /// stateful command generally behaves like a regular method call,
        /// where once that command is invoked, the remote method call is
        /// then invoked on the server.
        /// </summary>
        /// <remarks>
        /// Setting this to false causes the proxy to not expect a response to
        /// the request.
        /// </remarks>
        public bool IsInitiating { get; set; }

        /// <summary>
        /// To avoid unnecessary overhead, certain types of messages do not
        /// require responses. This property marks this type of command, and
        /// causes UMC to treat the command accordingly.
        /// </summary>
        public bool IsOneWay { get; set; }

        /// <summary>
        /// Whether this command terminates ongoing commands. As a result, a
        /// response including error occurences are expected.
        /// </summary>
        public bool IsTerminating { get; set; }

        /// <summary>
        /// Whether the sender is able to receive a "cancelling" response,
        /// allowing the command to wait for it's completion which may be a
        /// TimeoutException or some other proper response.
        /// </summary>
        public bool SupportsCancellation { get; set; }
		
		/// <summary>
        /// Trigger running this command even if there is another operation
		/// still running.
        /// </summary>
        public bool RunIfBusy { get; set; }

        /// <summary>
        /// Defaults describe an ordinary request that expects a reply: initiating, two-way, not
        /// terminating, not cancellable and not run while busy. The name starts empty rather than
        /// null.
        /// </summary>
        public UmsCommandAttribute()
        {
            CommandName = string.Empty;
            IsInitiating = true;
            IsOneWay = false;
            IsTerminating = false;
            SupportsCancellation = false;
			RunIfBusy = false;
        }

        /// <summary>
        /// Chaining to the parameterless constructor sets every flag to its default before the name
        /// is set, so named arguments in the attribute usage still override those defaults.
        /// </summary>
        public UmsCommandAttribute(string commandName)
            : this()
        {

            // Stored as given, so a null argument leaves the name null instead of empty.
            CommandName = commandName;
        }
    }
}
