#define CODE_ANALYSIS
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace Torvitec.Framework
{
    /// <summary>
    /// The Unit Dictionary is used for performing unit transforms and conversions
    /// </summary>
    public class UnitDictionary
    {
        // internal dictionary containing the units
        private Dictionary<string, Unit> _dictionary = null;

        /// <summary>
        /// Constructor for a UnitDictionary
        /// </summary>
        public UnitDictionary()
        {
            // Instantiate the unit dictionary
            _dictionary = new Dictionary<string, Unit>();

            // Build the dictionary
            string[] noUnitAlternativeNames = new string[] { string.Empty };
            // The no-unit entry lists only the empty string as a name, and its factor is 1.
            // Unit.GetBaseUnit relies on it being stored under string.Empty for UnitType.Empty and
            // for unknown kinds.
            Unit noUnit = new Unit(string.Empty, noUnitAlternativeNames, UnitType.Empty, 1);
            // Dictionary.Add throws ArgumentException on a duplicate key. So every spelling added
            // in the steps below must be unique across all units, including this empty key.
            _dictionary.Add(string.Empty, noUnit);

            // The order of these steps does not change what lookups return, since every key is
            // distinct. A spelling repeated in two groups would stop construction with an
            // exception.
            AddLinearUnits();
            AddAngularUnits();
            AddTimeUnits();
            AddLinearVelocityUnits();
            AddAngularVelocityUnits();
            AddLinearAccelerationUnits();
            AddAngularAccelerationUnits();
            AddElectricalUnits();
        }

        // Private variable to hold the default unit dictionary singleton
        private static UnitDictionary _defaultDictionary = new UnitDictionary();

        /// <summary>
        /// Default UnitDictionary singleton to use when doing Unit conversions
        /// </summary>
        /// <exception cref="InvalidOperationException">If the UnitDictionary is accessed before initialization</exception>
        public static UnitDictionary Default
        {
            // The field is filled by a static initializer when the type is first used, so this
            // check only fires if it reads null.
            get
            {
                if (_defaultDictionary == null)
                {
                    // Everything that reads Default, including Unit.BaseUnit and deserialization,
                    // depends on this instance.
                    throw new InvalidOperationException("The Default UnitDictionary is being access before it is initialized");
                }
                return _defaultDictionary;
            }
        }

        /// <summary>
        /// Private function to add linear units the UnitDictionary
        /// </summary>
        private void AddLinearUnits()
        {
            #region Linear
            // Note kilometer is 1000 times higher in base units than meter, multiply
            string[] kilometerNames = new string[] { "kilometer", "kilometers", "Kilometer", "km", "Kilometers" };
            // Every spelling in kilometerNames, not only the primary name, becomes a dictionary
            // key pointing to this same Unit instance. All spellings therefore share one object
            // and compare equal by reference.
            Unit kilometers = new Unit("kilometer", kilometerNames, UnitType.Linear, 1000.0);

            foreach (string kilometerName in kilometerNames)
            {
                _dictionary.Add(kilometerName, kilometers);
            }

            // meter is base
            string[] meterNames = new string[] { "meter", "meters", "Meter", "m", "Meters" };
            // Linear factors are in meters, so meter is 1.0. Example: 3 ft to m is 3 × (0.3048 /
            // 1.0) = 0.9144.
            Unit meters = new Unit("meter", meterNames, UnitType.Linear, 1.0);

            foreach (string meterName in meterNames)
            {
                _dictionary.Add(meterName, meters);
            }

            // Note centimeter is .01 times lower in base units than meter, division
            string[] centimeterNames = new string[] { "cm", "centimeter", "Centimeter", "centimeters", "Centimeters" };
            Unit centimeters = new Unit("centimeter", centimeterNames, UnitType.Linear, .01);

            foreach (string centimeterName in centimeterNames)
            {
                _dictionary.Add(centimeterName, centimeters);
            }

            // Note millimeter is .001 times lower in base units than meter, division
            string[] millimeterNames = new string[] { "mm", "millimeter", "Millimeter", "millimeters", "Millimeters" };
            Unit millimeters = new Unit("millimeter", millimeterNames, UnitType.Linear, .001);

            foreach (string millimeterName in millimeterNames)
            {
                _dictionary.Add(millimeterName, millimeters);
            }

            // Note micrometer is .000001 times lower in base units than meter, division
            string[] micrometerNames = new string[] { "um", "micrometer", "Micrometer", "micrometers", "Micrometers", "micron", "Micron", "µm" };
            // "µm" is a key of its own. Lookup compares strings exactly, so spellings that look
            // alike but use different characters do not match each other.
            Unit micrometers = new Unit("micrometer", micrometerNames, UnitType.Linear, .000001);

            foreach (string micrometerName in micrometerNames)
            {
                _dictionary.Add(micrometerName, micrometers);
            }

            // Note nanometer is .000000001 times lower in base units than meter, division
            string[] nanometerNames = new string[] { "nm", "nanometer", "Nanometer", "nanometers", "Nanometers" };
            Unit nanometers = new Unit("nanometer", nanometerNames, UnitType.Linear, .000000001);

            foreach (string nanometerName in nanometerNames)
            {
                _dictionary.Add(nanometerName, nanometers);
            }

            // Note mile is 1609.344 times higher in base units than meter, multiply
            string[] mileNames = new string[] { "mile", "Mile", "miles", "Miles" };
            Unit miles = new Unit("mile", mileNames, UnitType.Linear, 1609.344);

            foreach (string mileName in mileNames)
            {
                _dictionary.Add(mileName, miles);
            }

            // Note yard is 0.9144 times higher in base units than meter, multiply
            string[] yardNames = new string[] { "yard", "Yard", "yd", "yards", "Yards" };
            Unit yards = new Unit("yard", yardNames, UnitType.Linear, 0.9144);

            foreach (string yardName in yardNames)
            {
                _dictionary.Add(yardName, yards);
            }

            // Note foot is 0.3048 times higher in base units than meter, multiply
            string[] footNames = new string[] { "foot", "feet", "Foot", "ft", "Feet", "ft." };
            Unit feet = new Unit("foot", footNames, UnitType.Linear, 0.3048);

            foreach (string footName in footNames)
            {
                _dictionary.Add(footName, feet);
            }

            // Note inch is 0.0254 times higher in base units than meter, multiply
            string[] inchNames = new string[] { "inches", "inch", "Inch", "in.", "in" };
            // "in" and "in." are separate keys. A trailing period is never stripped, so each
            // dotted form has to be listed.
            Unit inches = new Unit("inch", inchNames, UnitType.Linear, 0.0254);

            foreach (string inchName in inchNames)
            {
                _dictionary.Add(inchName, inches);
            }

            // Note milli-inch is 0.0000254 times higher in base units than meter, multiply
            string[] milliInchNames = new string[] { "Milli-inch", "milli-inch", "Milli-inches", "milli-inches", "mil", "mils" };
            // 0.0254E-3 m equals 0.0254 mm, and one thousandth of an inch.
            Unit milliInches = new Unit("milli-inch", milliInchNames, UnitType.Linear, 0.0254E-3);

            foreach (string milliInchName in milliInchNames)
            {
                _dictionary.Add(milliInchName, milliInches);
            }

            // Note micro-inch is 0.0000000254 times higher in base units than meter, multiply
            string[] microInchNames = new string[] { "Microinch", "microinch", "Microinches", "microinches", "uin", "µin", "uin.", "µin." };
            Unit microInches = new Unit("microinch", microInchNames, UnitType.Linear, 0.0254E-6);

            foreach (string microInchName in microInchNames)
            {
                _dictionary.Add(microInchName, microInches);
            }
            #endregion
        }

        /// <summary>
        /// Private function to add angular units the UnitDictionary
        /// </summary>
        private void AddAngularUnits()
        {
            #region Angular
            // Note degree is .01745329252 times higher in base units than radian, multiply
            string[] degreeNames = new string[] { "degree", "deg", "deg.", "Degree", "Deg", "Deg.", "°", "degrees" };
            // Angular factors are in radians: 1 degree gives Math.PI / 180 ≈ 0.0174533 rad.
            // Degrees to milliradians is 0.0174533 / 0.001 ≈ 17.453.
            Unit degrees = new Unit("degree", degreeNames, UnitType.Angular, Math.PI / 180);

            foreach (string degreeName in degreeNames)
            {
                _dictionary.Add(degreeName, degrees);
            }

            // Note radian is base
            string[] radianNames = new string[] { "radian", "rad", "rad.", "Radian", "Rad", "Rad.", "radians" };
            Unit radians = new Unit("radian", radianNames, UnitType.Angular, 1.0);

            foreach (string radianName in radianNames)
            {
                _dictionary.Add(radianName, radians);
            }

            // Note milli-radian is .001 times lower in base units than that of radian, division
            string[] milliradianNames = new string[] { "milliradian", "mrad", "mrad.", "Milliradian", "milliradians" };
            Unit milliradians = new Unit("milliradian", milliradianNames, UnitType.Angular, .001);

            foreach (string milliradianName in milliradianNames)
            {
                _dictionary.Add(milliradianName, milliradians);
            }

            // Note micro-radian is .000001 times lower in base units than that of radian, division
            string[] microradianNames = new string[] { "microradian", "urad", "urad.", "Microradian", "µrad", "µrad.", "microradians" };
            Unit microradians = new Unit("microradian", microradianNames, UnitType.Angular, .000001);

            foreach (string microradianName in microradianNames)
            {
                _dictionary.Add(microradianName, microradians);
            }

            #endregion
        }

        /// <summary>
        /// Private function to add time units the UnitDictionary
        /// </summary>
        private void AddTimeUnits()
        {
            #region Time
            // Note day is 24 hours in base units, return value which is hour is multiplied by accordingly
            string[] dayNames = new string[] { "Day", "day", "Days", "days" };
            // Computed as 86400 seconds; 3600 * 24 is an int product that fits in range before the
            // cast.
            Unit days = new Unit("day", dayNames, UnitType.Time, (double)(3600 * 24));

            foreach (string dayName in dayNames)
            {
                _dictionary.Add(dayName, days);
            }

            // Note hour is 3600 seconds in base units, multiply
            string[] hourNames = new string[] { "Hour", "hour", "hr", "hr.", "hours", "Hours" };
            Unit hours = new Unit("hour", hourNames, UnitType.Time, 3600.0);

            foreach (string hourName in hourNames)
            {
                _dictionary.Add(hourName, hours);
            }

            // Note minute is 60 seconds in base units, multiply
            string[] minuteNames = new string[] { "minute", "Minute", "min", "min.", "minutes", "Minutes" };
            Unit minutes = new Unit("minute", minuteNames, UnitType.Time, 60.0);

            foreach (string minuteName in minuteNames)
            {
                _dictionary.Add(minuteName, minutes);
            }

            // Note second is base
            string[] secondNames = new string[] { "second", "sec", "sec.", "Second", "seconds", "secs", "secs.", "Seconds" };
            Unit seconds = new Unit("second", secondNames, UnitType.Time, 1.0);

            foreach (string secondName in secondNames)
            {
                _dictionary.Add(secondName, seconds);
            }

            // Note millisecond is .001 times lower in base units, division
            string[] millisecondNames = new string[] { "millisecond", "msec", "msec.", "Millisecond", "milliseconds", "msecs", "msecs.", "Milliseconds" };
            Unit milliseconds = new Unit("millisecond", millisecondNames, UnitType.Time, .001);

            foreach (string millisecondName in millisecondNames)
            {
                _dictionary.Add(millisecondName, milliseconds);
            }

            // Note microsecond is .000001 times lower in base units, division
            string[] microsecondNames = new string[] { "microsecond", "usec", "usec.", "Microsecond", "µsec", "µsec.", "microseconds", "usecs", "usecs.", "Microseconds", "µsecs", "µsecs." };
            Unit microseconds = new Unit("microsecond", microsecondNames, UnitType.Time, .000001);

            foreach (string microsecondName in microsecondNames)
            {
                _dictionary.Add(microsecondName, microseconds);
            }

            // Note nanosecond is .000000001 times lower in base units, division
            string[] nanosecondNames = new string[] { "nanosecond", "nsec", "nsec.", "Nanosecond", "nanoseconds", "nsecs", "nsecs.", "Nanoseconds" };
            Unit nanoseconds = new Unit("nanosecond", nanosecondNames, UnitType.Time, .000000001);

            foreach (string nanosecondName in nanosecondNames)
            {
                _dictionary.Add(nanosecondName, nanoseconds);
            }
            #endregion
        }

        /// <summary>
        /// Private function to add linear velocity units the UnitDictionary
        /// </summary>
        private void AddLinearVelocityUnits()
        {
            #region Linear velocity
            // Note mph is base
            string[] milesPerHourNames = new string[] { "mph", "MPH", "miles per hour", "Miles Per Hour" };
            // Speed factors are in miles per hour, not meters per second. Example: 1 m/s times
            // 2.236936292054402 gives about 2.237 mph.
            Unit milesPerHour = new Unit("miles per hour", milesPerHourNames, UnitType.LinearVelocity, 1);

            foreach (string milesPerHourName in milesPerHourNames)
            {
                _dictionary.Add(milesPerHourName, milesPerHour);
            }

            // Note kmph is .621371192237334 times higher in base units than mph, multiply
            string[] kilometersPerHourNames = new string[] { "kmph", "KMPH", "kilometers per hour", "Kilometers Per Hour" };
            Unit kilometersPerHour = new Unit("kilometers per hour", kilometersPerHourNames, UnitType.LinearVelocity, .621371192237334);

            foreach (string kilometersPerHourName in kilometersPerHourNames)
            {
                _dictionary.Add(kilometersPerHourName, kilometersPerHour);
            }

            // Note meters per second is 2.236936292054402 times higher in base units than mph, multiply
            string[] metersPerSecondNames = new string[] { "mps", "MPS", "meters per second", "Meters Per Second" };
            Unit metersPerSecond = new Unit("meters per second", metersPerSecondNames, UnitType.LinearVelocity, 2.236936292054402);

            foreach (string metersPerSecondName in metersPerSecondNames)
            {
                _dictionary.Add(metersPerSecondName, metersPerSecond);
            }

            // Note inch per second is .056818181818181816 times higher in base units than mph, multiply
            string[] inchesPerSecondNames = new string[] { "inps", "INPS", "inches per second", "Inches Per Second" };
            // One inch per second is 3600 inches per hour. Divided by 63360 inches per mile, that
            // is 0.0568182 mph.
            Unit inchesPerSecond = new Unit("inches per second", inchesPerSecondNames, UnitType.LinearVelocity, .056818181818181816);

            foreach (string inchesPerSecondName in inchesPerSecondNames)
            {
                _dictionary.Add(inchesPerSecondName, inchesPerSecond);
            }
            #endregion
        }

        /// <summary>
        /// Private function to add angular velocity units the UnitDictionary
        /// </summary>
        private void AddAngularVelocityUnits()
        {
            #region Angular velocity
            // Note degrees per second is .01745329251994374 times higher in base units than radians per second, multiply
            string[] degreesPerSecondNames = new string[] { "degrees per second" };
            // Each rate kind here has a single lower-case spelling. A lookup with other casing
            // still succeeds, because LookupUnit retries with the lower-case form.
            Unit degreesPerSecond = new Unit("degrees per second", degreesPerSecondNames, UnitType.AngularVelocity, 0.01745329251994374);

            foreach (string degreesPerSecondName in degreesPerSecondNames)
            {
                _dictionary.Add(degreesPerSecondName, degreesPerSecond);
            }

            // Note radians per second is base
            string[] radiansPerSecondNames = new string[] { "radians per second" };
            Unit radiansPerSecond = new Unit("radians per second", radiansPerSecondNames, UnitType.AngularVelocity, 1.0);

            foreach (string radiansPerSecondName in radiansPerSecondNames)
            {
                _dictionary.Add(radiansPerSecondName, radiansPerSecond);
            }
            #endregion
        }

        /// <summary>
        /// Private function to add linear acceleration units the UnitDictionary
        /// </summary>
        private void AddLinearAccelerationUnits()
        {
            #region Linear acceleration
            // Note meters per second per second is base
            string[] metersPerSecondPerSecondNames = new string[] { "meters per second per second" };
            Unit metersPerSecondPerSecond = new Unit("meters per second per second", metersPerSecondPerSecondNames, UnitType.LinearAcceleration, 1.0);

            foreach (string metersPerSecondPerSecondName in metersPerSecondPerSecondNames)
            {
                _dictionary.Add(metersPerSecondPerSecondName, metersPerSecondPerSecond);
            }

            // Note feet per second per second is 0.3048 times higher in base units than meters per second per second, multiply
            string[] feetPerSecondPerSecondNames = new string[] { "feet per second per second" };
            // The factor is relative to meters per second per second: 10 ft/s² × 0.3048 gives
            // 3.048 m/s².
            Unit feetPerSecondPerSecond = new Unit("feet per second per second", feetPerSecondPerSecondNames, UnitType.LinearAcceleration, 0.3048);

            foreach (string feetPerSecondPerSecondName in feetPerSecondPerSecondNames)
            {
                _dictionary.Add(feetPerSecondPerSecondName, feetPerSecondPerSecond);
            }
            #endregion
        }

        /// <summary>
        /// Private function to add angular acceleration units the UnitDictionary
        /// </summary>
        private void AddAngularAccelerationUnits()
        {
            #region Angular acceleration
            // Note degrees per second per second is 0.01745329251994374 times higher in base units than radians per second per second, multiply
            string[] degreesPerSecondPerSecondNames = new string[] { "degrees per second per second" };
            Unit degreesPerSecondPerSecond = new Unit("degrees per second per second", degreesPerSecondPerSecondNames, UnitType.AngularAcceleration, 0.01745329251994374);

            foreach (string degreesPerSecondPerSecondName in degreesPerSecondPerSecondNames)
            {
                _dictionary.Add(degreesPerSecondPerSecondName, degreesPerSecondPerSecond);
            }

            // Note radians per second per second is base
            string[] radiansPerSecondPerSecondNames = new string[] { "radians per second per second" };
            Unit radiansPerSecondPerSecond = new Unit("radians per second per second", radiansPerSecondPerSecondNames, UnitType.AngularAcceleration, 1);

            foreach (string radiansPerSecondPerSecondName in radiansPerSecondPerSecondNames)
            {
                _dictionary.Add(radiansPerSecondPerSecondName, radiansPerSecondPerSecond);
            }
            #endregion
        }

        /// <summary>
        /// Private function to add linear electrical units the UnitDictionary
        /// </summary>
        private void AddElectricalUnits()
        {
            #region Electrical units

            // Note megavolt is 1,000,000 in its base units i.e. megavolt == 1,000,000 * volt
            string[] megavoltNames = new string[] { "megavolt", "Megavolt", "MV", "megavolts", "Megavolts" };
            // "MV" and "mV" differ only by case and name units a factor of 1e9 apart. Both stay
            // distinct because the first lookup is exact.
            Unit megavolt = new Unit("megavolt", megavoltNames, UnitType.Voltage, 1.0E+06);
            foreach (string megavoltName in megavoltNames)
            {
                _dictionary.Add(megavoltName, megavolt);
            }

            // Note kilovolt is 1,000 in its base units i.e. kilovolt == 1,000 * volt
            string[] kilovoltNames = new string[] { "kilovolt", "Kilovolt", "kV", "kVolt", "kvolt", "Kilovolts", "kVolts", "kvolts", "kilovolts" };
            Unit kilovolt = new Unit("kilovolt", kilovoltNames, UnitType.Voltage, 1.0E+03);
            foreach (string kilovoltName in kilovoltNames)
            {
                _dictionary.Add(kilovoltName, kilovolt);
            }

            // Note volt is base
            string[] voltNames = new string[] { "volt", "Volt", "V", "volts", "Volts" };
            Unit volt = new Unit("volt", voltNames, UnitType.Voltage, 1.0);
            foreach (string voltName in voltNames)
            {
                _dictionary.Add(voltName, volt);
            }

            // Note millivolt is .001 times lower in base units than that of volt
            string[] millivoltNames = new string[] { "millivolt", "Millivolt", "mV", "millivolts", "Millivolts" };
            Unit millivolt = new Unit("millivolt", millivoltNames, UnitType.Voltage, 0.001);
            foreach (string millivoltName in millivoltNames)
            {
                _dictionary.Add(millivoltName, millivolt);
            }

            // Note microvolt is .000001 times lower in base units than that of volt
            string[] microvoltNames = new string[] { "microvolt", "Microvolt", "uV", "microvolts", "Microvolts" };
            Unit microvolt = new Unit("microvolt", microvoltNames, UnitType.Voltage, 0.000001);
            foreach (string microvoltName in microvoltNames)
            {
                _dictionary.Add(microvoltName, microvolt);
            }

            // Note ampere is base
            string[] ampereNames = new string[] { "ampere", "Amp", "amp", "Ampere", "amperes", "Amps", "amps", "Amperes" };
            Unit ampere = new Unit("ampere", ampereNames, UnitType.Current, 1.0);
            foreach (string ampereName in ampereNames)
            {
                _dictionary.Add(ampereName, ampere);
            }

            // Note milliampere is .001 times lower in base units than that of ampere
            string[] milliampereNames = new string[] { "milliampere", "mAmp", "mamp", "Milliampere", "mAmps", "mamps", "Milliamperes", "milliamperes" };
            Unit milliampere = new Unit("milliampere", milliampereNames, UnitType.Current, 0.001);
            foreach (string milliampereName in milliampereNames)
            {
                _dictionary.Add(milliampereName, milliampere);
            }

            // Note microampere is .000001 times lower in base units than that of ampere
            string[] microampereNames = new string[] { "microampere", "uAmp", "uamp", "Microampere", "uAmps", "uamps", "Microamperes", "microamperes" };
            Unit microampere = new Unit("microampere", microampereNames, UnitType.Current, 0.000001);
            foreach (string microampereName in microampereNames)
            {
                _dictionary.Add(microampereName, microampere);
            }

            // Note gigaohm is 1,000,000,000 in its base units i.e. gigaohm == 1,000,000,000 * ohm
            string[] gigaohmNames = new string[] { "gigaohm", "Gigaohm", "gigaohms", "Gigaohms" };
            // Resistance factors are in ohms. For example, gigaohm to megaohm is 1e9 / 1e6 = 1000.
            Unit gigaohm = new Unit("gigaohm", gigaohmNames, UnitType.Resistance, 1000000000.0);
            foreach (string gigaohmName in gigaohmNames)
            {
                _dictionary.Add(gigaohmName, gigaohm);
            }

            // Note megaohm is 1,000,000 in its base units i.e. megaohm == 1,000,000 * ohm
            string[] megaohmNames = new string[] { "megaohm", "Megaohm", "Megaohms", "megaohms" };
            Unit megaohm = new Unit("megaohm", megaohmNames, UnitType.Resistance, 1000000.0);
            foreach (string megaohmName in megaohmNames)
            {
                _dictionary.Add(megaohmName, megaohm);
            }

            // Note kiloohm is 1,000 in its base units i.e. kiloohm == 1,000 * ohm
            string[] kiloohmNames = new string[] { "kiloohm", "Kiloohm", "Kiloohms", "kiloohms" };
            Unit kiloohm = new Unit("kiloohm", kiloohmNames, UnitType.Resistance, 1000.0);
            foreach (string kiloohmName in kiloohmNames)
            {
                _dictionary.Add(kiloohmName, kiloohm);
            }

            // Note ohm is base
            string[] ohmNames = new string[] { "ohm", "Ohm", "Ohms", "ohms" };
            Unit ohm = new Unit("ohm", ohmNames, UnitType.Resistance, 1.0);
            foreach (string ohmName in ohmNames)
            {
                _dictionary.Add(ohmName, ohm);
            }

            // Note milliohm is .001 times lower in base units than that of ohm
            string[] milliohmNames = new string[] { "milliohm", "Milliohm", "milliohms", "Milliohms" };
            Unit milliohm = new Unit("milliohm", milliohmNames, UnitType.Resistance, 0.001);
            foreach (string milliohmName in milliohmNames)
            {
                _dictionary.Add(milliohmName, milliohm);
            }

            // Note microohm is .000001 times lower in base units than that of ohm
            string[] microohmNames = new string[] { "microohm", "Microohm", "microohms", "Microohms" };
            Unit microohm = new Unit("microohm", microohmNames, UnitType.Resistance, 0.000001);
            foreach (string microohmName in microohmNames)
            {
                _dictionary.Add(microohmName, microohm);
            }

            // Note nanoohm is .000000001 times lower in base units than that of ohm
            string[] nanoohmNames = new string[] { "nanoohm", "Nanoohm", "nanoohms", "Nanoohms" };
            Unit nanoohm = new Unit("nanoohm", nanoohmNames, UnitType.Resistance, 0.000000001);
            foreach (string nanoohmName in nanoohmNames)
            {
                _dictionary.Add(nanoohmName, nanoohm);
            }

            #endregion
        }

        /// <summary>
        /// Lookup a unit given the unit string name
        /// </summary>
        /// <param name="unitName">The unit name string which to look up</param>
        /// <returns>The requested unit</returns>
        /// <exception cref="ArgumentException">Will be thrown if a unit is unknown</exception>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "lower is our default for storage")]
        public Unit LookupUnit(string unitName)
        {
            // A null name throws here instead of reaching Dictionary.TryGetValue.
            if (unitName == null)
            {
                throw new ArgumentNullException("unitName", "Cannot lookup null unit");
            }
            Unit unit = null;
            // Exact, case-sensitive match first. That keeps "MV" (megavolt) and "mV" (millivolt)
            // apart; a lower-case lookup first would send "MV" to millivolt.
            _dictionary.TryGetValue(unitName, out unit);

            // A null result is the only way to tell a miss here, since the dictionary never stores
            // null values.
            if (unit == null)
            {
                // This fallback only maps input to a lower-case key. "METER" finds "meter", but
                // "KV" finds nothing, since only "kV" and "kv..." forms exist and "kv" is not a
                // key.
                string unitLowerCase = unitName.ToLowerInvariant();
                _dictionary.TryGetValue(unitLowerCase, out unit);

                if (unit == null)
                {
                    // An unknown name throws rather than returning null, so callers get a Unit or
                    // an exception.
                    throw new ArgumentException(IllegalUnit(unitName));
                }
            }

            return unit;
        }

        /// <summary>
        /// Does the unit exist? Matches as LookupUnit does, exact first, then lower case; a null
        /// name gives false.
        /// </summary>
        public bool Contains(string unit)
        {
            if (unit == null)
            {
                return false;
            }
            return _dictionary.ContainsKey(unit) || _dictionary.ContainsKey(unit.ToLowerInvariant());
        }

        /// <summary>
        /// Convenience function to obtain a properly formatted incompatible unit exception message, attach some
        /// contextual information.
        /// </summary>
        /// <param name="unit1">Unit 1</param>
        /// <param name="unit2">Unit to try to convert to from Unit 1</param>
        /// <returns>A formatted string</returns>
        /// <exception cref="ArgumentNullException">Thrown if either unit1 and/or unit2 are <code>null</code></exception>
        public static string IncompatibleUnitsMessage(Unit unit1, Unit unit2)
        {
            if (unit1 == null)
            {
                throw new ArgumentNullException("unit1", "Cannot create error string, argument null");
            }

            if (unit2 == null)
            {
                throw new ArgumentNullException("unit2", "Cannot create error string, argument null");
            }

            // Both BaseUnit reads call LookupUnit for the base names. If a base name is missing
            // from the catalogue, building the message throws ArgumentException instead.
            return "The following units are incompatable: " + unit1.BaseUnit.PrimaryName + " and " + unit2.BaseUnit.PrimaryName;
        }

        /// <summary>
        /// Formats an error message off unit type and operator
        /// </summary>
        /// <param name="unit1">The left hand side unit</param>
        /// <param name="unit2">The right hand side unit</param>
        /// <param name="op">The operator</param>
        /// <returns>The formatted string</returns>
        public static string IllegalMathOperator(Unit unit1, Unit unit2, string op)
        {
            if (unit1 == null)
            {
                throw new ArgumentNullException("unit1", "Cannot create error string, argument null");
            }

            if (unit2 == null)
            {
                throw new ArgumentNullException("unit2", "Cannot create error string, argument null");
            }

            // Operands are named by their base units, so a meter and a foot both print as "meter".
            // op is inserted as given, and a null op adds no text.
            return "The following is math operation is illegal: " + unit1.BaseUnit.PrimaryName + " " + op + " " + unit2.BaseUnit.PrimaryName;
        }

        /// <summary>
        /// Convenience message to return exception message when we get an unknown unit string
        /// </summary>
        /// <param name="illegalName">The translation that was not found</param>
        /// <returns>The string with the name of the unit</returns>
        /// <exception cref="ArgumentNullException">If 1st argument is null</exception>
        public static string IllegalUnit(string illegalName)
        {
            if (illegalName == null)
            {
                throw new ArgumentNullException("illegalName", "Cannot create error string, argument null");
            }

            // An empty name gives a message ending after the colon and space, since nothing is
            // trimmed or quoted.
            return "The following unit could not be found: " + illegalName;
        }
    }
}
