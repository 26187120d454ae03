/*
 * Carries the name of a status notification and a read-only view of its parameters for the
 * NotifyStatus events.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;



namespace Torvitec.Communication.Rpc
{
    public class NotifyStatusEventArgs : EventArgs
    {
        private ReadOnlyCollection<object> _parameters;

        public ICollection<object> Parameters
        {
            get
            {
                return _parameters;
            }
        }

        public string Name { get; private set; }

        private NotifyStatusEventArgs()
        {
        }

        /// <summary>
        /// With no extra arguments, the params array is empty and so is Parameters. An explicit
        /// null leaves Parameters null. The collection wraps the caller's array without copying it.
        /// </summary>
        public NotifyStatusEventArgs(string name, params object[] parameters)
        {
            Name = name;

            if (parameters != null)
            {
                // Allow an empty parameter list
                _parameters = new ReadOnlyCollection<object>(parameters);
            }
        }
    }
}
