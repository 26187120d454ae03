using System.Linq;
using System.Reflection;

namespace Torvitec.Communication.Rpc
{
	/// <summary>
	/// This class defines the UMS operation.
	/// </summary>
	public class UmsOperation
	{
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the method.
		/// </summary>
		/// <value>The method.</value>
		public MethodInfo Method { get; set; }

		/// <summary>
		/// Gets or sets the target.
		/// </summary>
		/// <value>The target.</value>
		public object Target { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is initiating.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is initiating; otherwise, <c>false</c>.
		/// </value>
		public bool IsInitiating { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is one way.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is one way; otherwise, <c>false</c>.
		/// </value>
		public bool IsOneWay { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is terminating.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is terminating; otherwise, <c>false</c>.
		/// </value>
		public bool IsTerminating { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [run if busy].
		/// This means that the server will run this operation, even if there is a non-terminating op pending.
		/// <para>Typically used for abort operations</para>
		/// </summary>
		public bool RunIfBusy { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="UmsOperation"/> class.
		/// </summary>
		/// <param name="target">The target.</param>
		/// <param name="method">The method.</param>
		public UmsOperation(object target, MethodInfo method)
		{
			// Only instance targets are accepted; a null target, as a static method's delegate
			// would give, is rejected.
			if (target == null)
			{
				throw new System.ArgumentNullException("target", "Cannot create a ums operation to a null object");
			}
			if (null == method)
			{
				throw new System.ArgumentNullException("method", "Cannot create a ums operation to a null method");
			}
			Target = target;
			Method = method;
			// Default name, e.g. method Stop declared on Pump gives "Pump.Stop".
			Name = method.DeclaringType.Name + "." + method.Name;

			// Inherited attributes count. If several are found, the first one returned wins.
			var umsc = (Communication.UmsCommandAttribute)method.GetCustomAttributes(typeof(Communication.UmsCommandAttribute), true).FirstOrDefault();
			if (umsc != null)
			{
				IsInitiating = umsc.IsInitiating;
				IsOneWay = umsc.IsOneWay;
				IsTerminating = umsc.IsTerminating;
				RunIfBusy = umsc.RunIfBusy;
				// A blank or whitespace CommandName falls back to the type-and-method name.
				Name = string.IsNullOrWhiteSpace(umsc.CommandName) ? (method.DeclaringType.Name + "." + method.Name) : umsc.CommandName;
			}
			else
			{
				// With no attribute, only a void return sets a flag. Void methods become one-way;
				// others keep every flag false.
				if (method.ReturnType == typeof(void))
				{
					IsOneWay = true;
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UmsOperation"/> class.
		/// </summary>
		/// <param name="method">The method.</param>
		internal UmsOperation(System.Delegate method)
			: this(method.Target, method.Method)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UmsOperation"/> class.
		/// </summary>
		/// <param name="target">The target.</param>
		/// <param name="method">The method.</param>
		/// <param name="commandAttribute">The command attribute.</param>
		public UmsOperation(object target, MethodInfo method, UmsCommandAttribute commandAttribute)
		{
			if (commandAttribute == null)
			{
				throw new System.ArgumentNullException("commandAttribute");
			}
			if (null == method)
			{
				throw new System.ArgumentNullException("method", "Cannot create a ums operation with a null method");
			}
			if (target == null)
			{
				throw new System.ArgumentNullException("target", "Cannot create a ums operation with a null target object");
			}
			Target = target;
			Method = method;
			// Flags come only from the given attribute. Unlike the other constructor, a void
			// return does not imply one-way, and attributes on the method itself are ignored.
			IsInitiating = commandAttribute.IsInitiating;
			IsOneWay = commandAttribute.IsOneWay;
			IsTerminating = commandAttribute.IsTerminating;
			RunIfBusy = commandAttribute.RunIfBusy;
			Name = string.IsNullOrWhiteSpace(commandAttribute.CommandName) ? (method.DeclaringType.Name + "." + method.Name) : commandAttribute.CommandName;
		}
	}
}
