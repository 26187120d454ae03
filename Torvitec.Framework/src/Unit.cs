#define CODE_ANALYSIS
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Torvitec.Framework
{
    /// <summary>
    /// Contains a string which represents a unit. Private dictionary, with methods to perform
    /// unit type conversion, unit validation checking, and unit type math.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Unit
    {
        // Internal member that holds the base unit associated with this unit
        // !!Don't use, use property BaseUnit
        private Unit _BaseUnit = null;

        /// <summary>
        /// The only ctor for Unit, which takes a name and a
        /// double indicating how to convert to base unit.
        /// </summary>
        /// <param name="primaryName">The primary name of the unit</param>
        /// <param name="nameCollection">A collection of alternative names for the unit</param>
        /// <param name="unitType">The unit type, e.g Time</param>
        /// <param name="conversionToBaseUnitFactor">Conversion factor to base unit multiply/divide by factor</param>
        public Unit(string primaryName, ICollection<string> nameCollection, UnitType unitType, double conversionToBaseUnitFactor)
        {
            // ConvertToBaseUnitFactor is the size of one of this unit in its kind's reference
            // unit, so a value in this unit times the factor gives the reference value. Zero would
            // make any conversion into this unit divide by zero.
            ConvertToBaseUnitFactor = conversionToBaseUnitFactor;
            DimensionType = unitType;
            PrimaryName = primaryName;

            // Make a list from the name collection, then add the primary name if the caller didn't already by accident
            List<string> nameListReadWrite = nameCollection.ToList();

            // The membership test is ordinal and case sensitive, so a list holding only "Meter"
            // still gets "meter" added. Without this, AlternativeNameCollection would lack
            // PrimaryName, which its summary promises.
            if (!nameListReadWrite.Contains(primaryName))
            {
                nameListReadWrite.Add(primaryName);
            }

            // Set the alternative name collection
            AlternativeNameCollection = new ReadOnlyCollection<string>(nameListReadWrite);
        }

        /// <summary>
        /// The number we, internally, multiply or divide in order to
        /// get to the base unit for calculation purposes
        /// </summary>
        private double ConvertToBaseUnitFactor { get; set; }

        /// <summary>
        /// The Dimensional type of this unit object <see href="UnitType"/>
        /// </summary>
        public UnitType DimensionType { get; private set; }

        /// <summary>
        /// The primary name of the unit
        /// </summary>
        [DataMember(Order = 0, Name = "UnitPrimaryName", IsRequired = true)]
        public string PrimaryName { get; private set; }

        /// <summary>
        /// Read-only collection of alternative names for this unit. This collection includes
        /// PrimaryName.
        /// </summary>
        public ReadOnlyCollection<string> AlternativeNameCollection { get; private set; }

        /// <summary>
        /// The Units base unit for the DimensionType (e.g. Meter for linear)
        /// </summary>
        public Unit BaseUnit
        {
            // The first read calls UnitDictionary.Default, so it must not run while the default
            // dictionary is still being built; nothing in the constructors reads it.
            get
            {
                // Cache the base unit, since it cannot change
                if (_BaseUnit == null)
                {
                    // GetBaseUnit never returns null: it returns a unit or throws from LookupUnit.
                    // So the cache is filled once and this branch runs only on the first read.
                    _BaseUnit = GetBaseUnit(DimensionType);
                }

                return _BaseUnit;
            }
        }

        /// <summary>
        /// Used to get conversion factor between two units, for double-multiply to convert.
        /// Finds the factor to multiply the current unit by to meet the units we're converting to.
        /// </summary>
        ///
        /// <param name="toUnit">Unit to convert to</param>
        ///
        /// <exception cref="ArgumentException">Thrown if trying to convert incompatible units</exception>
        /// <exception cref="ArgumentNullException">Thrown if toUnit is <code>null</code></exception>
        ///
        /// <returns>double for use in multiply to convert to new unit type</returns>
        public double GetConversionFactor(Unit toUnit)
        {
            // Checked before IsDimensionallyEquivalent so the exception names "toUnit", not the
            // parameter name used by that method.
            if (toUnit == null)
            {
                throw new ArgumentNullException("toUnit", "GetConversionFactor: Cannot get conversion factor, conversion units (toUnit) are null");
            }

            // Ensure dimension equivalency
            if (!IsDimensionallyEquivalent(toUnit))
            {
                // The message shows each unit's base unit, not the units that were passed in.
                // Building it reads BaseUnit on both units.
                throw new ArgumentException(UnitDictionary.IncompatibleUnitsMessage(this, toUnit));
            }

            // Multiply a value in this unit by the result to get a value in toUnit. For kilometer
            // to mile that is 1000.0 / 1609.344, about 0.6214, so 5 km gives about 3.107 mi.
            return ConvertToBaseUnitFactor / toUnit.ConvertToBaseUnitFactor;
        }

        /// <summary>
        /// Can be used to tell if this unit is dimensionally equivalent to another unit
        /// (e.g. if we have degree and rad, they are equivalent in the sense that
        /// they are both angular).
        /// </summary>
        /// <param name="unitToCompare"></param>
        /// <exception cref="ArgumentNullException">Thrown if unitToCompare is <code>null</code></exception>
        /// <returns>True if this unit is dimensionally equivalent to unit passed in</returns>
        public bool IsDimensionallyEquivalent(Unit unitToCompare)
        {
            // Dimension is decided by UnitType alone; the factors are never compared.
            if (unitToCompare == null)
            {
                throw new ArgumentNullException("unitToCompare", "Cannot get compare dimensions, conversion units (unitToCompare) are null");
            }
            return DimensionType == unitToCompare.DimensionType;
        }

        /// <summary>
        /// Helper function to get the unit base based on unit type (i.e. linear is meters)
        /// </summary>
        /// <param name="dim">The dimension type</param>
        /// <returns>The base unit for that unit type</returns>
        private static Unit GetBaseUnit(UnitType dim)
        {
            // Each name here must be a key in the default dictionary, or LookupUnit throws
            // ArgumentException on the first BaseUnit read for that kind.
            Unit unitBase = null;

            // Note empty doesn't really have a base
            switch (dim)
            {
                // No base for Empty
                case UnitType.Empty:
                    // The empty string is the key the UnitDictionary constructor gives the no-unit
                    // entry.
                    unitBase = UnitDictionary.Default.LookupUnit("");
                    break;
                case UnitType.Linear:
                    unitBase = UnitDictionary.Default.LookupUnit("meter");
                    break;
                case UnitType.Angular:
                    unitBase = UnitDictionary.Default.LookupUnit("radian");
                    break;
                case UnitType.Time:
                    unitBase = UnitDictionary.Default.LookupUnit("second");
                    break;
                case UnitType.LinearVelocity:
                    // Miles per hour has factor 1 among the speed units, which makes it both the
                    // base and the reference for speed.
                    unitBase = UnitDictionary.Default.LookupUnit("miles per hour");
                    break;
                case UnitType.LinearAcceleration:
                    unitBase = UnitDictionary.Default.LookupUnit("meters per second per second");
                    break;
                case UnitType.AngularVelocity:
                    unitBase = UnitDictionary.Default.LookupUnit("radians per second");
                    break;
                case UnitType.AngularAcceleration:
                    unitBase = UnitDictionary.Default.LookupUnit("radians per second per second");
                    break;
                case UnitType.Voltage:
                    unitBase = UnitDictionary.Default.LookupUnit("volt");
                    break;
                case UnitType.Current:
                    unitBase = UnitDictionary.Default.LookupUnit("ampere");
                    break;
                case UnitType.Resistance:
                    unitBase = UnitDictionary.Default.LookupUnit("ohm");
                    break;
                // Any UnitType value with no case, including values cast from integers, falls back
                // to the no-unit entry.
                default:
                    unitBase = UnitDictionary.Default.LookupUnit("");
                    break;
            }

            return unitBase;
        }

        /// <summary>
        /// This callback is called after deserialization. At this point the primary name
        /// has a value, which is used to look up the unit in the default dictionary and
        /// restore the members that are not serialized.
        /// </summary>
        /// <param name="ctx">StreamingContext for deserialization</param>
        [OnDeserialized]
        private void DeserializeInitializer(StreamingContext ctx)
        {
            // Only PrimaryName is a DataMember, so the other fields arrive unset and are copied
            // from the catalogue entry with that name. A name not in the default dictionary makes
            // LookupUnit throw here, and deserialization fails.
            Unit freshObject = UnitDictionary.Default.LookupUnit(this.PrimaryName);
            // A new read-only wrapper is made, so this instance does not share its wrapper object
            // with the catalogue entry.
            AlternativeNameCollection = new ReadOnlyCollection<string>(freshObject.AlternativeNameCollection);
            ConvertToBaseUnitFactor = freshObject.ConvertToBaseUnitFactor;
            DimensionType = freshObject.DimensionType;
        }

        /// <summary>
        /// Prints a string with the primary name of the unit. The ToString function is used
        /// during data binding.
        /// </summary>
        /// <returns>The full name of the unit</returns>
        public override string ToString()
        {
            // Data binding shows this text, so changing it changes what users see.
            return PrimaryName;
        }
    }
}
