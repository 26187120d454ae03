using System;
using System.Linq;
using System.Runtime;
using System.Runtime.Serialization;
using System.Globalization;

namespace Torvitec.Framework
{
/// <summary>
/// Both data members are required, and Value is written before Units in serialised form.
/// </summary>
[Serializable]
[DataContract]
public class  UnitizedValue
{
    [DataMember(Name = "Value", IsRequired = true, Order = 0)]
    public  Double  Value { get; private set; }

    [DataMember(Name = "Units", IsRequired = true, Order = 1)]
    public  Unit    CurrentUnits { get; private set; }

    //
    // constructors
    //

    public  UnitizedValue (UnitizedValue uv)
    {
        if (null == uv)
        {
            throw new ArgumentNullException ("uv", "Cannot copy UnitizedValue, the original argument is null");
        }

        //
        // Note that this is NOT a copy constructor, rather, it's a conversion constructor
        //

        Unit  dimLess = uv.CurrentUnits;

        // The value is converted from the source's own units into those same units, so the factor
        // is normally 1 and the result equals the original value and units.
        Value        = uv.GetValueAs (dimLess);

        // Save the dimensionless unit

        CurrentUnits = dimLess;
    }


    public UnitizedValue (Double value, Unit unit)
    {
        if (null == unit)
        {
            throw new ArgumentNullException ("unit", "Cannot create UnitizedValue, unit argument is null");
        }

        Value          = value;
        CurrentUnits   = unit;
    }


    /// <summary>
    /// An unknown unit name throws ArgumentException from LookupUnit.
    /// </summary>
    public UnitizedValue (Double value, String units)
    {
        if (null == units)
        {
            throw new ArgumentNullException ("units", "Cannot create UnitizedValue, unitString argument is null");
        }

        Value          = value;
        CurrentUnits   = UnitDictionary.Default.LookupUnit (units);
    }


    public UnitizedValue (Double value)
    {
        Value          = value;
        // The empty string gives the dimensionless unit, so this value has UnitType.Empty.
        CurrentUnits   = UnitDictionary.Default.LookupUnit ("");    // all physical units are derived from the empty unit
    }

    public UnitizedValue ()
    {
        Value          = 0.0;
        CurrentUnits   = UnitDictionary.Default.LookupUnit ("");
    }

    //
    // Operations
    //

    // IsDimensionallyEquivalent

    //
    // Are the member units the same type
    //
    // For example, if this is Linear and uv is angular, returns false;
    // however, if this is mile and uv is meters, returns true
    //

    public bool  IsDimensionallyEquivalent (UnitizedValue uv)
    {
        if (null == uv)
        {
            throw new ArgumentNullException ("uv", "Cannot get compare dimensions, conversion value is null");
        }

        // Compares unit kinds only, never magnitudes.
        return CurrentUnits.IsDimensionallyEquivalent (uv.CurrentUnits);
    }

    //
    // Return the raw, "scaler" value, in the current underlying base unit
    //

    private double  BaseUnitValue
    {
        get
        {
            // Every operator computes with this value, so operands in different units, for example
            // km and ft, are compared and combined in base units.
            return Value * CurrentUnits.GetConversionFactor (CurrentUnits.BaseUnit);
        }
    }

    // GetValueAs (Unit)
    //
    // Get the value in the desired units, so kilometers to feet, etc.

    public Double GetValueAs (Unit units)
    {
        // Unit conversion uses a factor, for example 2 km to metres is 2 * 1000 = 2000.
        return Value * CurrentUnits.GetConversionFactor (units);
    }


    // GetValueAs (String)
    //
    // Get the value in the desired units, so kilometers to feet, etc.

    public Double  GetValueAs (String units)
    {
        // An unknown name throws ArgumentException from LookupUnit.
        return Value * CurrentUnits.GetConversionFactor (UnitDictionary.Default.LookupUnit (units));
    }


    // ToString

    public override String ToString()
    {
        // The output is in base units rather than the stored unit, so 2 km prints as 2000 followed
        // by the base unit. The number uses the current culture format.
        return ( BaseUnitValue.ToString (CultureInfo.CurrentCulture)  + " " +  CurrentUnits.BaseUnit);
    }


    //
    // Static methods for math operations
    //

    // add

    public static UnitizedValue  Add (UnitizedValue uvLeft, UnitizedValue uvRight)
    {
        if (null == uvLeft)
        {
            throw new ArgumentNullException ("uvLeft", "Cannot add null UnitizedValue");
        }

        if (null == uvRight)
        {
            throw new ArgumentNullException ("uvRight", "Cannot add null UnitizedValue");
        }

        return uvLeft + uvRight;
    }


    // subtract

    public static UnitizedValue  Subtract (UnitizedValue uvLeft, UnitizedValue uvRight)
    {
        if (null == uvLeft)
        {
            throw new ArgumentNullException ("uvLeft", "Cannot subtract null UnitizedValue");
        }

        if (null == uvRight)
        {
            throw new ArgumentNullException ("uvRight", "Cannot subtract null UnitizedValue");
        }

        return uvLeft - uvRight;
    }


    // multiply

    public static UnitizedValue  Multiply (UnitizedValue uvLeft, UnitizedValue uvRight)
    {
        if (null == uvLeft)
        {
            throw new ArgumentNullException ("uvLeft", "Cannot multiply null UnitizedValue");
        }

        if (null == uvRight)
        {
            throw new ArgumentNullException ("uvRight", "Cannot multiply null UnitizedValue");
        }

        return uvLeft * uvRight;
    }


    // divide

    public static UnitizedValue  Divide (UnitizedValue uvLeft, UnitizedValue uvRight)
    {
        if (null == uvLeft)
        {
            throw new ArgumentNullException ("uvLeft", "Cannot divide null UnitizedValue");
        }

        if (null == uvRight)
        {
            throw new ArgumentNullException ("uvRight", "Cannot divide null UnitizedValue");
        }

        return uvLeft / uvRight;
    }

    //
    // Allow comparison between UnitizedValues
    //
    // Compare ("less than", "greater than", etc
    //      N.B. ** this breaks ".NET/C#" "normal" comparison tests, since null normally indicates LHS is less than RHS
    //               We will explicitly test for null and throw
    //

    public static int  Compare (UnitizedValue uvLeft, UnitizedValue uvRight)
    {
        // Are the input values null

        if (null == uvLeft)
        {
            throw new ArgumentNullException ("uvLeft", "Cannot compare null values");
        }
        
        if (null == uvRight)
        {
            throw new ArgumentNullException ("uvRight", "Cannot compare null values");
        }

        int r = -1;

        // Uses the overloaded ==, which is false when the units are of different kinds, so that
        // case falls through to > and throws there.
        if (uvLeft == uvRight)
        {
            r = 0;
        }

        // If the left hand is "greater than" the right hand,

        else if (uvLeft > uvRight)
        {
            r = 1;
        }

        // Zero for equal, 1 when left is greater, otherwise -1.
        return r;
    }

    // Validate an input...

    // Validate a "UnitizedValue" against a unit type
    //
    // Mainly exists to address the "special case" where the value is "nondimensional" but
    // we want to treat it as an angle...
    //

    public static Boolean  Validate (UnitizedValue value, UnitType type)
    {
        bool  retVal = false;
        
        // Only the kind is checked, not the range; a null value gives false rather than throwing.
        if (null != value && (type == value.CurrentUnits.DimensionType))
        {
            retVal = true;
        }

        return  retVal;
    }

    // Validate a "UnitizedValue" within a range

    public static Boolean  ValidateWithLimits (UnitizedValue  value, UnitizedValue  min, UnitizedValue  max)
    {
        Boolean  retVal = false;

        if (null != value && null != min && null != max)
        {
            // Both limits must be the same kind as the value, otherwise the result is false
            // without any comparison.
            retVal = Validate (value, min.CurrentUnits.DimensionType) && Validate (value, max.CurrentUnits.DimensionType);

            if (retVal)
            {
                // The limits are inclusive, measured in base units, so 1000 m fits between 0 km
                // and 1 km.
                retVal = (value <= max) && (value >= min);
            }
        }

        return  retVal;
    }


    //
    // Operators (+ - * / <)
    //

    //
    // Note that the code does not test for null return from operators... (since it should never occur)
    //

    // addition

    public static UnitizedValue  operator + (UnitizedValue uvLeft, UnitizedValue uvRight)
    {
        //
        // Test for null
        //

        if (null == uvLeft)
        {
            throw new ArgumentNullException ("uvLeft", "Cannot add null UnitizedValue");
        }
        
        
        if (null == uvRight)
        {
            throw new ArgumentNullException ("uvRight", "Cannot add null UnitizedValue");
        }
        

        //
        // Test for compatibility - are the units in the same "type" (i.e., linear, angular, ...)
        //

        if (false == uvLeft.IsDimensionallyEquivalent (uvRight))
        {
            throw new ArgumentException (UnitDictionary.IncompatibleUnitsMessage (uvLeft.CurrentUnits, uvRight.CurrentUnits));
        }

        // Result is in the left operand's base unit; 1 km + 500 m = 1500 in base units.
        double newValue = uvLeft.BaseUnitValue + uvRight.BaseUnitValue;

        return new UnitizedValue (newValue, uvLeft.CurrentUnits.BaseUnit);
    }


    // subtraction

    public static UnitizedValue  operator - (UnitizedValue uvLeft, UnitizedValue uvRight)
    {
        //
        // Test for null
        //

        if (null == uvLeft)
        {
            throw new ArgumentNullException ("uvLeft", "Cannot subtract null UnitizedValue");
        }
        
        
        if (null == uvRight)
        {
            throw new ArgumentNullException ("uvRight", "Cannot subtract null UnitizedValue");
        }
        

        //
        // Test for compatibility - are the units in the same "type" (i.e., linear, angular, ...)
        //

        if (false == uvLeft.IsDimensionallyEquivalent (uvRight))
        {
            throw new ArgumentException (UnitDictionary.IncompatibleUnitsMessage (uvLeft.CurrentUnits, uvRight.CurrentUnits));
        }

        double newValue = uvLeft.BaseUnitValue - uvRight.BaseUnitValue;

        return new UnitizedValue (newValue, uvLeft.CurrentUnits.BaseUnit);
    }


    // multiplication

    public static UnitizedValue  operator * (UnitizedValue uvLeft, UnitizedValue uvRight)
    {
        //
        // Test for null
        //
        
        if (null == uvLeft)
        {
            throw new ArgumentNullException ("uvLeft", "Cannot multiply null UnitizedValue");
        }
        
        
        if (null == uvRight)
        {
            throw new ArgumentNullException ("uvRight", "Cannot multiply null UnitizedValue");
        }

        //
        // Test for mathematical legality - you can't multiply dimensions mathematically
        //

        if ((UnitType.Empty != uvLeft.CurrentUnits.DimensionType)
             &&
            (UnitType.Empty != uvRight.CurrentUnits.DimensionType))
        {
            // At least one side must be dimensionless. The result takes the base unit of the side
            // that has a unit, so 3 * (2 m) gives 6 meter.
            throw new ArgumentException (UnitDictionary.IllegalMathOperator (uvLeft.CurrentUnits, uvRight.CurrentUnits, "*"));
        }

        double newValue = uvLeft.BaseUnitValue * uvRight.BaseUnitValue;

        return new UnitizedValue (newValue, (UnitType.Empty == uvLeft.CurrentUnits.DimensionType ? uvRight : uvLeft).CurrentUnits.BaseUnit);
    }


    // division

    public static UnitizedValue  operator / (UnitizedValue uvLeft, UnitizedValue uvRight)
    {
        //
        // Test for null
        //
        
        if (null == uvLeft)
        {
            throw new ArgumentNullException ("uvLeft", "Cannot divide null UnitizedValue");
        }

        if (null == uvRight)
        {
            throw new ArgumentNullException ("uvRight", "Cannot divide null UnitizedValue");
        }

        //
        // Test for mathematical legality - you CAN divide (unit/unit), or (unit/scaler)
        //

        if (UnitType.Empty != uvRight.CurrentUnits.DimensionType)
        {
            // Only a dimensionless divisor is accepted, so dividing metres by seconds throws.
            throw new ArgumentException (UnitDictionary.IllegalMathOperator (uvLeft.CurrentUnits, uvRight.CurrentUnits, "/"));
        }

        double divisor = (double)(uvRight.BaseUnitValue);

        // An exact zero divisor throws; any nonzero divisor, however small, is allowed.
        if (0.0 == divisor)
        {
            throw new DivideByZeroException ("Cannot divide UnitizedValue by 0");
        }

        double newValue = uvLeft.BaseUnitValue / divisor;

        return new UnitizedValue (newValue, uvLeft.CurrentUnits.BaseUnit);
    }



    //
    // Bool operators
    //

    //
    // Greater than

    public static Boolean operator >  (UnitizedValue uvLeft, UnitizedValue uvRight)
    {
        //
        // Test for null
        //
        
        if (null == uvLeft)
        {
            throw new ArgumentNullException ("uvLeft", "Cannot compare null UnitizedValue");
        }
        
        
        if (null == uvRight)
        {
            throw new ArgumentNullException ("uvRight", "Cannot compare null UnitizedValue");
        }

        //
        // Test for compatibility - are the units in the same "type" (i.e., linear, angular, ...)
        //

        if (false == uvLeft.IsDimensionallyEquivalent (uvRight))
        {
            throw new ArgumentException (UnitDictionary.IncompatibleUnitsMessage (uvLeft.CurrentUnits, uvRight.CurrentUnits));
        }

        return (uvLeft.BaseUnitValue > uvRight.BaseUnitValue);
    }


    // Less than

    public static Boolean operator <  (UnitizedValue uvLeft, UnitizedValue uvRight)
    {
        //
        // Test for null
        //
        
        if (null == uvLeft)
        {
            throw new ArgumentNullException ("uvLeft", "Cannot compare null UnitizedValue");
        }
        
        
        if (null == uvRight)
        {
            throw new ArgumentNullException ("uvRight", "Cannot compare null UnitizedValue");
        }

        //
        // Test for compatibility - are the units in the same "type" (i.e., linear, angular, ...)
        //

        if (false == uvLeft.IsDimensionallyEquivalent (uvRight))
        {
            throw new ArgumentException (UnitDictionary.IncompatibleUnitsMessage (uvLeft.CurrentUnits, uvRight.CurrentUnits));
        }

        return (uvLeft.BaseUnitValue < uvRight.BaseUnitValue);
    }


    // Greater than or equal to

    public static Boolean operator >=  (UnitizedValue uvLeft, UnitizedValue uvRight)
    {
        //
        // Test for null
        //
        
        if (null == uvLeft)
        {
            throw new ArgumentNullException ("uvLeft", "Cannot compare null UnitizedValue");
        }
        
        
        if (null == uvRight)
        {
            throw new ArgumentNullException ("uvRight", "Cannot compare null UnitizedValue");
        }

        //
        // Test for compatibility - are the units in the same "type" (i.e., linear, angular, ...)
        //

        if (false == uvLeft.IsDimensionallyEquivalent (uvRight))
        {
            throw new ArgumentException (UnitDictionary.IncompatibleUnitsMessage (uvLeft.CurrentUnits, uvRight.CurrentUnits));
        }

        return (uvLeft.BaseUnitValue >= uvRight.BaseUnitValue);
    }


    // Less than or equal to

    public static Boolean operator <=  (UnitizedValue uvLeft, UnitizedValue uvRight)
    {
        //
        // Test for null
        //
        
        if (null == uvLeft)
        {
            throw new ArgumentNullException ("uvLeft", "Cannot compare null UnitizedValue");
        }
        
        
        if (null == uvRight)
        {
            throw new ArgumentNullException ("uvRight", "Cannot compare null UnitizedValue");
        }

        //
        // Test for compatibility - are the units in the same "type" (i.e., linear, angular, ...)
        //

        if (false == uvLeft.IsDimensionallyEquivalent (uvRight))
        {
            throw new ArgumentException (UnitDictionary.IncompatibleUnitsMessage (uvLeft.CurrentUnits, uvRight.CurrentUnits));
        }

        return (uvLeft.BaseUnitValue <= uvRight.BaseUnitValue);
    }


    // IsEqual

    public static Boolean operator == (UnitizedValue uvLeft, UnitizedValue uvRight)
    {
        // Two nulls are equal and one null gives false; unlike the ordering operators, this one
        // never throws.
        Boolean equals = false;

        /// Compare objects

        if (Object.ReferenceEquals (uvLeft, null))
        {
            if (Object.ReferenceEquals (uvRight, null))
            {
                equals = true; ;
            }
        }
        else if (!Object.ReferenceEquals (uvRight, null))
        {
            //
            // Test for compatibility - are the units in the same "type" (i.e., linear, angular, ...)
            //

            if (uvLeft.IsDimensionallyEquivalent (uvRight))
            {
                // An exact floating-point comparison after conversion, so rounding in the factors
                // can make values that should be equal compare unequal.
                equals = (uvLeft.BaseUnitValue == uvRight.BaseUnitValue);
            }
        }

        return equals;
    }


    // IsNotEqual

    public static Boolean operator != (UnitizedValue uvLeft, UnitizedValue uvRight)
    {
        // Derived from == so the two operators can never disagree.
        return (!(uvLeft == uvRight));
    }

    // Equals (object type)

    public override bool Equals (object obj)
    {
        Boolean  equals = false;

        // If parameter is null return false.

        UnitizedValue  uv = obj as UnitizedValue;

        if (null != uv)
        {
            // A non-UnitizedValue or null argument gives false instead of throwing.
            if (IsDimensionallyEquivalent (uv) && (BaseUnitValue == uv.BaseUnitValue))
            {
                equals = true;
            }
        }

        return equals;
    }


    // Equals (UnitizedValue type)

    public bool Equals (UnitizedValue uv)
    {
        bool  equals = false;

        if (null == uv)
        {
            // Unlike Equals(object), this overload throws on null.
            throw new ArgumentNullException ("uv", "Cannot compare null UnitizedValue");
        }

        if (IsDimensionallyEquivalent (uv) && (BaseUnitValue == uv.BaseUnitValue))
        {
            equals = true;
        }

        return equals;
    }


    // Get hashcode

    public override int GetHashCode()
    {
        // The key uses the current culture, so the hash can differ between cultures; equal values
        // must still give identical text for the hash to match.
        string key = String.Format (CultureInfo.CurrentCulture, "{0} {1}", BaseUnitValue, CurrentUnits.BaseUnit.PrimaryName);

        return key.GetHashCode ();
    }
}
}
