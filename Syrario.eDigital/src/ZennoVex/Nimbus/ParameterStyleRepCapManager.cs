namespace ZennoVex.Nimbus
{
	/// <summary>
	/// Represents a repcap manager that manages repCaps that are logically part of a single entity 
	/// and that should be passed via a repCap parameter to functions. The qualified physical names
	/// of a collection of this type CAN be enabled simultaneously.
	/// </summary>
	public class ParameterStyleRepCapManager : RepCapManager
	{
		/// <summary>
		/// Passes every argument to RepCapManager unchanged and adds no members of its own.
		/// </summary>
		internal ParameterStyleRepCapManager(string repCapName, SessionInfo session, bool useQualifiedPhysicalNames, IRepCapManager parent)
			: base(repCapName, session, useQualifiedPhysicalNames, parent)
		{
		}
	}
}
