/*
 * Empty event argument type marked as a data contract, carrying no members.
 */
using System;
using System.Runtime.Serialization;

namespace Torvitec.Communication.Rpc
{
	[DataContract]
	public class StatusReceivedEventArgs : EventArgs
	{
	}
}
