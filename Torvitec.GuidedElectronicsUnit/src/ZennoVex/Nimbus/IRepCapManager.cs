namespace ZennoVex.Nimbus
{
    /// <summary>
    /// Simple interface on RepCap set managers used to find
    /// foreign physical names.
    /// </summary>
    internal interface IRepCapManager
    {
        /// <summary>
        /// Returns an anonymous, instrument-defined, physical repeated capability name.
        /// This method interprets most of the complicated features of repeated capabilities,
        /// including hierarchy, array specifications, lists, etc. The method requests trace
        /// output if the TraceId is non-null (and the Session.Trace property is true).
        /// </summary>
        PhysicalName LookupPhysicalName(string fullName);

        /// <summary>
        /// Returns the parent repeated capability set manager, or that of the driver itself
        /// if this repeated capability is a root of the hierarchy.
        /// </summary>
        IRepCapManager Parent { get; }

        /// <summary>
        /// Friendly name of this repeated capability.
        /// </summary>
        string RepCapName { get; }

        /// <summary>
        /// Gets the number of ancestors this repeated capability set has.
        /// </summary>
        int GetNumberOfAncestors();
        /// <summary>
        /// Gets the number of defined channels.
        /// </summary>
        int PhysicalNameCount { get; }
        /// <summary>
        /// Gets whether or not "fully" qualified names nest up through "qualified" parent names
        /// </summary>
        bool UseQualifiedPhysicalNames { get; }


        
    }
}
