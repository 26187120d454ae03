/*
 * Event data with a name and parameter array, serializable by data contract or [Serializable]; the
 * array is copied in and on each read, so callers never share it.
 */
using System;
using System.Runtime.Serialization;

namespace Torvitec.Communication.Rpc
{
	[DataContract]
	[Serializable]
	public class SendStatusEventArgs : EventArgs
	{
		[DataMember(Order = 0)]
		public string Name { get; set; }

		[DataMember(Order = 1)]
		private object[] _parameters;

		public SendStatusEventArgs() { }

		public SendStatusEventArgs(string name, params object[] parameters)
		{
			Name = name;
			if (parameters != null)
			{
				_parameters = new object[parameters.Length];
				parameters.CopyTo(_parameters, 0);
			}
		}

		public object[] Parameters()
		{
			if (_parameters == null)
			{
				// A null stored array reads back as an empty array, never null.
				return new object[0];
			}
			var retVal = new object[_parameters.Length];
			_parameters.CopyTo(retVal, 0);
			return retVal;
		}
	}
}
