/*
 * Keeps a table of Unit objects keyed by name. Each instance builds its table once, through
 * CreateDictionary. Default is a shared instance that UnitizedValue uses to turn unit names into
 * units. Each family of quantities has a base unit with factor 1: meter, radian, second, volt,
 * ampere and ohm. A simple unit holds its factor to that base. Each rate unit is built from two
 * units created earlier. LookupUnit answers a null or unknown name with the empty unit or with a
 * new dimensionless Unit, and does not throw. Two static helpers format the error text that
 * UnitizedValue's operators throw.
 */
using System;
using System.Collections.Generic;

namespace Torvitec.Framework
{
// Simple class for maintaining a dictionary of units and conversion factors
//
public class UnitDictionary
{
    //
    //  Singleton item support
    //

    private static UnitDictionary _default = new UnitDictionary();

    /// <summary>
    /// This instance is created the first time the class is used. UnitizedValue reads from it in
    /// three places: its constructors that take a unit name, its constructors that take no unit,
    /// and GetValueAs(String). Values built those ways share the Unit objects stored here.
    /// </summary>
    public static UnitDictionary Default
    {
        get
        {
            return UnitDictionary._default;
        }
    }

    // Dictionary providing conversion functionality

    Dictionary<string, Unit>  dictionary;

    //
    // constructors
    //

    // The only constructor - default, prepopulates key units

    public UnitDictionary ()
    {
        // This call must come before any lookup. Until it runs, the dictionary field is null, and
        // LookupUnit and Contains would throw NullReferenceException.
        CreateDictionary ();
    }
   
    //
    // Operations
    //

    // Retrieve a Unit by name

    public Unit  LookupUnit (string unit)
    {
        //
        // No need to check for non-null return value, since we never return null
        //

        Unit  unitValue = null;

        // A null name gets the stored empty unit. UnitizedValue's scalar constructors get the same
        // object by passing the empty key "".
        if (null != unit)
        {
            // TryGetValue sets unitValue on a hit and leaves it null on a miss, so each branch
            // below assigns unitValue itself.
            if (dictionary.TryGetValue (unit, out unitValue))
            {
                //
                // If the value was not found, return the "empty" unit
                //
                if (null == unitValue)
                {
                    unitValue = dictionary [UnitStrings.Empty];;
                }
            }
            else
            {
                // An unknown name is not rejected. Each call builds a new Unit with
                // UnitType.Empty, named after the input and tied to the empty unit. That Unit is
                // never stored, so two lookups of "furlong" return two different objects and
                // Contains("furlong") stays false.
                Unit  emptyUnit = dictionary [UnitStrings.Empty];

                if (null != emptyUnit)
                {
                    unitValue = new Unit (unit, UnitType.Empty,  emptyUnit);
                }
                else
                {
                    unitValue = null;
                }
            }
        }
        else
        {
            unitValue = dictionary [UnitStrings.Empty];
        }

        return  unitValue;
    }

    // Does the unit exist???

    public Boolean  Contains (string unit)
    {
        // Contains checks only the stored names. It returns false for any name that LookupUnit
        // would answer with a newly built dimensionless unit, so call it first if an unknown name
        // must be caught.
        Boolean result = false;

        if (null != unit)
        {
            result = dictionary.ContainsKey (unit);
        }
        else
        {
            // A null name counts as present because LookupUnit maps null to the stored empty unit.
            result = true;  // empty unit is stored as null passed as unit name
        }

        return result;
    }

    // Create the dictionary and populate with "common" units

    public void  CreateDictionary ()
    {
        // This replaces the previous table. Calling the method again on an instance in use swaps
        // in new Unit objects, while UnitizedValues made earlier keep references to the old ones.
        dictionary = new Dictionary <string,Unit> ();


        //
        // Common Units
        //

        Unit emptyUnit        = new Unit (UnitStrings.Empty, UnitType.Empty);

        // Linear

        Unit nmUnit           = new Unit (UnitStrings.nm, UnitType.Linear,       1e-9,      emptyUnit);
        // Linear factors are meters per unit, with meter at 1. For example, inch is 0.0254 m and
        // foot is 0.3048 m (12 × 0.0254). Mil is 2.54e-5 m (inch / 1000) and microinch is 2.54e-8
        // m.
        Unit umUnit           = new Unit (UnitStrings.um, UnitType.Linear,       1e-6,      emptyUnit);
        Unit mmUnit           = new Unit (UnitStrings.mm, UnitType.Linear,       .001,      emptyUnit);
        Unit cmUnit           = new Unit (UnitStrings.cm, UnitType.Linear,       .01,       emptyUnit);
        Unit meterUnit        = new Unit (UnitStrings.meter, UnitType.Linear,    1,         emptyUnit);
        Unit kmUnit           = new Unit (UnitStrings.km, UnitType.Linear,       1000.0,    emptyUnit);
        Unit mileUnit         = new Unit (UnitStrings.mile, UnitType.Linear,     1609.344,  emptyUnit);
        Unit unUnit           = new Unit (UnitStrings.uin, UnitType.Linear,      0.0000000254, emptyUnit);
        Unit milUnit          = new Unit (UnitStrings.mil, UnitType.Linear,      0.0000254, emptyUnit);
        Unit inchUnit         = new Unit (UnitStrings.inch, UnitType.Linear,     .0254,     emptyUnit);
        Unit footUnit         = new Unit (UnitStrings.ft, UnitType.Linear,       0.3048,    emptyUnit);
        Unit ydUnit           = new Unit (UnitStrings.yd, UnitType.Linear,       0.9144,    emptyUnit);


        // Angular

        Unit radUnit          = new Unit (UnitStrings.rad, UnitType.Angular,  1,       emptyUnit);
        Unit mradUnit         = new Unit (UnitStrings.mrad, UnitType.Angular, .001,    emptyUnit);
        Unit uradUnit         = new Unit (UnitStrings.urad, UnitType.Angular, 0.000001, emptyUnit);
        // Angular factors are radians per unit. A degree is 2π/360 ≈ 0.0174533 rad, so 180 degrees
        // converts to π radians.
        Unit degUnit          = new Unit (UnitStrings.deg, UnitType.Angular,  (2 * Math.PI / 360), emptyUnit);

        
        // Time

        Unit dayUnit          = new Unit (UnitStrings.day, UnitType.Time,     86400,   emptyUnit);
        // Time factors are seconds per unit: hour is 3600 (60 × 60) and day is 86400 (24 × 3600).
        Unit hourUnit         = new Unit (UnitStrings.hour, UnitType.Time,    3600,    emptyUnit);
        Unit minUnit          = new Unit (UnitStrings.min, UnitType.Time,     60,      emptyUnit);
        Unit secUnit          = new Unit (UnitStrings.sec, UnitType.Time,     1.0,     emptyUnit);
        Unit msecUnit         = new Unit (UnitStrings.msec, UnitType.Time,    .001,    emptyUnit);
        Unit usecUnit         = new Unit (UnitStrings.usec, UnitType.Time,    .000001, emptyUnit);
        Unit nsecUnit         = new Unit (UnitStrings.nsec, UnitType.Time,    .000000001, emptyUnit);


        // Linear Velocity

        Unit mphUnit          = new Unit (UnitStrings.mph, UnitType.LinearVelocity, mileUnit,  hourUnit);
        // Rate units are built from two units instead of a factor. The units they use must
        // therefore be created above them; for example, mph uses mileUnit and hourUnit.
        Unit mpsUnit          = new Unit (UnitStrings.mps, UnitType.LinearVelocity, meterUnit, secUnit);
        Unit inpsUnit         = new Unit (UnitStrings.inps, UnitType.LinearVelocity, inchUnit, secUnit);
        Unit kmphUnit         = new Unit (UnitStrings.kmph, UnitType.LinearVelocity, kmUnit,   hourUnit);

        // Angular Velocity

        Unit degpsUnit        = new Unit (UnitStrings.degps, UnitType.AngularVelocity, degUnit, secUnit);
        Unit radpsUnit        = new Unit (UnitStrings.radps, UnitType.AngularVelocity, radUnit, secUnit);

        // Linear Acceleration

        Unit mpssUnit         = new Unit (UnitStrings.mpss, UnitType.LinearAcceleration, mpsUnit,  secUnit);
        // Accelerations are built from a velocity or length unit together with secUnit. mpss
        // builds on mpsUnit, and ftpss uses footUnit directly. So the velocity units must exist
        // before the accelerations.
        Unit ftpssUnit        = new Unit (UnitStrings.ftpss, UnitType.LinearAcceleration, footUnit, secUnit);

        // Angular Acceleration

        Unit degpssUnit       = new Unit (UnitStrings.degpss, UnitType.AngularAcceleration, degpsUnit, secUnit);
        Unit radpssUnit       = new Unit (UnitStrings.radpss, UnitType.AngularAcceleration, radpsUnit, secUnit);

        // Voltage

        Unit megavoltUnit     = new Unit (UnitStrings.megavolt, UnitType.Voltage, 1e6, emptyUnit);
        // Electrical factors use volt, ampere and ohm at 1, scaled by SI prefixes. For example,
        // kilovolt is 1e3, microampere is 1e-6 and gigaohm is 1e9.
        Unit kvoltUnit        = new Unit (UnitStrings.kvolt, UnitType.Voltage,    1e3, emptyUnit);
        Unit voltUnit         = new Unit (UnitStrings.volt, UnitType.Voltage,     1,   emptyUnit);
        Unit mvoltUnit        = new Unit (UnitStrings.mvolt, UnitType.Voltage,    1e-3, emptyUnit);
        Unit uvoltUnit        = new Unit (UnitStrings.uvolt, UnitType.Voltage,    1e-6, emptyUnit);

        // Current

        Unit ampUnit          = new Unit (UnitStrings.amp, UnitType.Current,    1,    emptyUnit);
        Unit mampUnit         = new Unit (UnitStrings.mamp, UnitType.Current,   1e-3, emptyUnit);
        Unit uampUnit         = new Unit (UnitStrings.uamp, UnitType.Current,   1e-6, emptyUnit);

        // Resistance

        Unit gigaohmUnit      = new Unit (UnitStrings.gigaohm, UnitType.Resistance,    1e9, emptyUnit);
        Unit megaohmUnit      = new Unit (UnitStrings.megaohm, UnitType.Resistance,    1e6, emptyUnit);
        Unit kohmUnit         = new Unit (UnitStrings.kohm, UnitType.Resistance,       1e3, emptyUnit);
        Unit ohmUnit          = new Unit (UnitStrings.ohm, UnitType.Resistance,        1,   emptyUnit);
        Unit milliohmUnit     = new Unit (UnitStrings.milliohm, UnitType.Resistance,   1e-3, emptyUnit);
        Unit microohmUnit     = new Unit (UnitStrings.microohm, UnitType.Resistance,   1e-6, emptyUnit);
        Unit nanoohmUnit      = new Unit (UnitStrings.nanoohm, UnitType.Resistance,    1e-9, emptyUnit);


        // Add to the Dictionary

        // None

        dictionary.Add (UnitStrings.Empty,      emptyUnit);

        // Linear

        dictionary.Add (UnitStrings.nm,         nmUnit);
        // Dictionary.Add throws ArgumentException on a repeated key, so every UnitStrings name
        // registered here must be distinct. A new unit needs both a constructor line above and an
        // Add call here, or LookupUnit will treat its name as unknown.
        dictionary.Add (UnitStrings.um,         umUnit);
        dictionary.Add (UnitStrings.mm,         mmUnit);
        dictionary.Add (UnitStrings.cm,         cmUnit);
        dictionary.Add (UnitStrings.meter,      meterUnit);
        dictionary.Add (UnitStrings.km,         kmUnit);
        dictionary.Add (UnitStrings.mile,       mileUnit);
        dictionary.Add (UnitStrings.uin,        unUnit);
        dictionary.Add (UnitStrings.mil,        milUnit);
        dictionary.Add (UnitStrings.inch,       inchUnit);
        dictionary.Add (UnitStrings.ft,         footUnit);
        dictionary.Add (UnitStrings.yd,         ydUnit);


        // Angular

        dictionary.Add (UnitStrings.rad,       radUnit);
        dictionary.Add (UnitStrings.mrad,      mradUnit);
        dictionary.Add (UnitStrings.urad,      uradUnit);
        dictionary.Add (UnitStrings.deg,       degUnit);
       
        // Time

        dictionary.Add (UnitStrings.day,       dayUnit);
        dictionary.Add (UnitStrings.hour,      hourUnit);
        dictionary.Add (UnitStrings.min,       minUnit);
        dictionary.Add (UnitStrings.sec,       secUnit);
        dictionary.Add (UnitStrings.msec,      msecUnit);
        dictionary.Add (UnitStrings.usec,      usecUnit);
        dictionary.Add (UnitStrings.nsec,      nsecUnit);


        // Linear Velocity

        dictionary.Add (UnitStrings.mph,        mphUnit);
        dictionary.Add (UnitStrings.mps,        mpsUnit);
        dictionary.Add (UnitStrings.inps,       inpsUnit);
        dictionary.Add (UnitStrings.kmph,       kmphUnit);

        // Angular Velocity

        dictionary.Add (UnitStrings.degps,      degpsUnit);
        dictionary.Add (UnitStrings.radps,      radpsUnit);

        // Linear Acceleration

        dictionary.Add (UnitStrings.mpss,       mpssUnit);
        dictionary.Add (UnitStrings.ftpss,      ftpssUnit);

        // Angular Acceleration

        dictionary.Add (UnitStrings.degpss,     degpssUnit);
        dictionary.Add (UnitStrings.radpss,     radpssUnit);

        // Voltage

        dictionary.Add (UnitStrings.megavolt,   megavoltUnit);
        dictionary.Add (UnitStrings.kvolt,      kvoltUnit);
        dictionary.Add (UnitStrings.volt,       voltUnit);
        dictionary.Add (UnitStrings.mvolt,      mvoltUnit);
        dictionary.Add (UnitStrings.uvolt,      uvoltUnit);

        // Current

        dictionary.Add (UnitStrings.amp,        ampUnit);
        dictionary.Add (UnitStrings.mamp,       mampUnit);
        dictionary.Add (UnitStrings.uamp,       uampUnit);

        // Resistance

        dictionary.Add (UnitStrings.gigaohm,    gigaohmUnit);
        dictionary.Add (UnitStrings.megaohm,    megaohmUnit);
        dictionary.Add (UnitStrings.kohm,       kohmUnit);
        dictionary.Add (UnitStrings.ohm,        ohmUnit);
        dictionary.Add (UnitStrings.milliohm,   milliohmUnit);
        dictionary.Add (UnitStrings.microohm,   microohmUnit);
        dictionary.Add (UnitStrings.nanoohm,    nanoohmUnit);
    }


    // Utility methods

    public static String  IllegalMathOperator (Unit uvLeft, Unit uvRight, String op)
    {
        // The placeholders are filled out of order: {2} is the operator, and {0} and {1} are the
        // left and right PrimaryName values. With op "*" the text reads "...using operator *,
        // units 'A' and 'B'...". Both units are dereferenced, so a null argument throws
        // NullReferenceException. UnitizedValue's * and / operators raise this message.
        String error = String.Format ("Cannot perform required operation, using operator {2},  units '{0}' and '{1}' are not mathematically compatible",
                                                    uvLeft.PrimaryName, uvRight.PrimaryName, op);
        return error;
    }


    /// <summary>
    /// UnitizedValue's +, -, &lt;, &gt;, &lt;= and &gt;= operators raise this message when the two
    /// units fail IsDimensionallyEquivalent. The wording mentions adding even when it comes from a
    /// comparison.
    /// </summary>
    public static String  IncompatibleUnitsMessage (Unit uvLeft, Unit uvRight)
    {
        String error = String.Format ("Cannot add, unitized values with different types '{0}' and '{1}'",
                                                    uvLeft.PrimaryName, uvRight.PrimaryName);
        return error;
    }
}
}
