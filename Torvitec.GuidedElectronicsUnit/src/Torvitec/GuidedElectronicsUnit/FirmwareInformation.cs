/*
 * Holds firmware identifiers that callers can read but only this assembly can set.
 */
using System;

namespace Torvitec.GuidedElectronicsUnit
{
    public struct FirmwareInformation
    {
        public ushort ApplicationId { get; internal set; }

        public ushort CustomerId { get; internal set; }

        public uint RevisionId { get; internal set; }

        public ushort Constant { get; internal set; }

    }
}
