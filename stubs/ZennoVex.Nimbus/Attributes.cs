// Stand-in part of the ZennoVex.Nimbus driver framework: the attributes the drivers carry. They
// are markers only; the lock and trace code they once generated is written out in the drivers.
using System;

namespace ZennoVex.Nimbus
{
    public enum NimbusDriverSubsystem
    {
        Instrument
    }

    public abstract class DriverMemberAttribute : Attribute
    {
        protected DriverMemberAttribute()
        {
            Lock = true;
        }

        protected DriverMemberAttribute(string model)
            : this()
        {
            Model = model;
        }

        public string Model { get; private set; }
        public bool Lock { get; set; }
        public bool SuppressPollInstrumentErrors { get; set; }
    }

    public sealed class DriverPropertyAttribute : DriverMemberAttribute
    {
        public DriverPropertyAttribute() { }
        public DriverPropertyAttribute(string model) : base(model) { }
    }

    public sealed class DriverMethodAttribute : DriverMemberAttribute
    {
        public DriverMethodAttribute() { }
        public DriverMethodAttribute(string model) : base(model) { }
    }

    public sealed class DriverEventAttribute : DriverMemberAttribute
    {
        public DriverEventAttribute() { }
        public DriverEventAttribute(string model) : base(model) { }
    }

    public sealed class NimbusCompilerModifiedAttribute : Attribute
    {
    }

    /// <summary>
    /// The instrument models a driver supports, as one comma-separated string.
    /// </summary>
    public sealed class InstrumentModelsAttribute : Attribute
    {
        public InstrumentModelsAttribute(string models)
        {
            Models = models;
        }

        public string Models { get; private set; }
    }

    public sealed class InstrumentFamiliesAttribute : Attribute
    {
    }

    public sealed class DriverMetadataAttribute : Attribute
    {
        public DriverMetadataAttribute(NimbusDriverSubsystem subsystem)
        {
            Subsystem = subsystem;
        }

        public NimbusDriverSubsystem Subsystem { get; private set; }
    }

    internal sealed class SimulationAttribute : Attribute
    {
        public SimulationAttribute(SimulationMode mode)
        {
            Mode = mode;
        }

        public SimulationMode Mode { get; private set; }
    }

    public sealed class RangeCheckMinMaxAttribute : Attribute
    {
        public RangeCheckMinMaxAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; private set; }
        public double Max { get; private set; }
        public bool MinInclusive { get; set; }
        public bool MaxInclusive { get; set; }
    }

    public sealed class DriverClassAttribute : Attribute
    {
        public Type DefaultImplementation { get; set; }
    }

    public sealed class PhysicalNamesAttribute : Attribute
    {
        public PhysicalNamesAttribute(string names)
        {
            Names = names;
        }

        public string Names { get; private set; }
        public bool UseQualifiedNames { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class NullAllowedAttribute : Attribute
    {
    }
}
