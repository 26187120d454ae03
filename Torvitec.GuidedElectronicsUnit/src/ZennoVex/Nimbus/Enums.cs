/*
 * Internal option enums for the driver base.
 */
using System;

namespace ZennoVex.Nimbus
{
    [Flags]
    internal enum Capabilities
    {
        None = 0,
        IdQuery = 1,
        InterchangeCheck = 2,
        Reset = 4,
        RevisionQuery = 8,
        SelfTest = 16,
        /// <summary>
        /// 29 is All (31) without InterchangeCheck (2).
        /// </summary>
        AllExceptInterchangeCheck = 29,
        All = 31
    }

    public enum CoercionStyle
    {
        None = 0,
        Up = 1,
        Down = 2
    }

    internal enum SimulationMode
    {
        Manual = 0, 
        ConstantValue = 1,      
        LastValue = 2,
    }

    internal enum UsedInSession
	{
        Optional = 0,
		Required = 1,
    }
}
