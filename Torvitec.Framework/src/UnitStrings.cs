namespace Torvitec.Framework
{

/// <summary>
/// This class defines a set of "const string" values that define the "key" used to store
/// and retrieve units from the unit dictionary.
///
/// It is intended to reduce or eliminate the opportunity for mistakes; using a "magic string"
/// can result in a run-time error that will not be detected at compile time -- and can produce a
/// NULL unit value when you assume the unit is valid. (Don't assume...)
///
/// If you find that you're using a unit that is not defined here, please add it... and update the
/// definition in the unit dictionary constructor.
/// </summary>

public static class  UnitStrings
{
    /// <summary>
    /// The key for the dimensionless unit. LookupUnit throws for null and unknown names.
    /// </summary>
    public const string Empty         = "";
    
    public const string km            = "kilometer";
    public const string meter         = "meter";
    public const string cm            = "centimeter";
    public const string mm            = "millimeter";
    public const string um            = "micrometer";
    public const string nm            = "nanometer";
    
    public const string mile          = "mile";
    public const string yd            = "yard";
    public const string ft            = "foot";
    public const string inch          = "inch";
    /// <summary>
    /// This key is the one UnitDictionary files under 1e-3 inch.
    /// </summary>
    public const string mil           = "milli-inch";
    public const string uin           = "microinch";


    public const string deg           = "degree";
    public const string rad           = "radian";
    public const string mrad          = "milliradian";
    public const string urad          = "microradian";

    public const string day           = "day";
    public const string hour          = "hour";
    public const string min           = "minute";
    public const string sec           = "second";
    public const string msec          = "millisecond";
    public const string usec          = "microsecond";
    public const string nsec          = "nanosecond";
    

    public const string mph           = "miles per hour";
    public const string kmph          = "kilometers per hour";

    public const string mps           = "meters per second";
    public const string inps          = "inches per second";
    public const string degps         = "degrees per second";
    public const string radps         = "radians per second";

    public const string mpss          = "meters per second per second";
    public const string ftpss         = "feet per second per second";
    public const string degpss        = "degrees per second per second";
    public const string radpss        = "radians per second per second";



    public const string amp           = "ampere";
    public const string mamp          = "milliampere";
    public const string uamp          = "microampere";


    public const string megavolt      = "megavolt";
    public const string kvolt         = "kilovolt";
    public const string volt          = "volt";
    public const string mvolt         = "millivolt";
    public const string uvolt         = "microvolt";


    public const string gigaohm       = "gigaohm";
    public const string megaohm       = "megaohm";
    public const string kohm          = "kiloohm";
    public const string ohm           = "ohm";
    public const string milliohm      = "milliohm";
    public const string microohm      = "microohm";
    public const string nanoohm       = "nanoohm";
}

}
