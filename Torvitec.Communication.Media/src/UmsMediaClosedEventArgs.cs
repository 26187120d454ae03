/*
 * Empty event data for Closed; handlers learn only that the connection closed.
 */
using System;

namespace Torvitec.Communication.Media
{
    public class UmsMediaClosedEventArgs : EventArgs
    {
    }
}
