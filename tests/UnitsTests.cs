/*
 * Tests the unit library through the shared UnitDictionary.Default instance and the UnitizedValue
 * type. The tests cover lookup by name, alias and letter case, conversion factors, mixed-unit
 * arithmetic, limit checks and comparisons, and a DataContract XML round trip.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Torvitec.Framework;
using Xunit;

namespace Tests
{
    public class UnitsTests
    {
        [Fact]
        public void LooksUpUnitsByNameAliasAndCase()
        {
            Assert.Equal("kilometer", UnitDictionary.Default.LookupUnit("km").PrimaryName);
            Assert.Equal("megavolt", UnitDictionary.Default.LookupUnit("MV").PrimaryName);
            Assert.Equal("millivolt", UnitDictionary.Default.LookupUnit("mV").PrimaryName);
            Assert.Equal("meter", UnitDictionary.Default.LookupUnit("METER").PrimaryName);
            // "MV" and "mV" resolve to different units, so case matters for these aliases, while
            // "KV" must fail with ArgumentException rather than fall back to kilovolt.
            Assert.Throws<ArgumentException>(() => UnitDictionary.Default.LookupUnit("KV"));
            Assert.Throws<ArgumentNullException>(() => UnitDictionary.Default.LookupUnit(null));
        }

        [Fact]
        public void EveryUnitStringResolvesAndContainsMatchesLookup()
        {
            // Reflects over UnitStrings' public static fields and casts each value to string, so
            // adding a non-string field there would make this test throw.
            foreach (FieldInfo field in typeof(UnitStrings).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                string name = (string)field.GetValue(null);
                Assert.Equal(name, UnitDictionary.Default.LookupUnit(name).PrimaryName);
            }
            // No precision argument is given, so the factor from nsec to sec must equal 1e-9
            // exactly as a double.
            Assert.Equal(1e-9, UnitDictionary.Default.LookupUnit("nsec").GetConversionFactor(UnitDictionary.Default.LookupUnit("sec")));
            Assert.True(UnitDictionary.Default.Contains("Nanoseconds"));
            Assert.True(UnitDictionary.Default.Contains("METER"));
            Assert.False(UnitDictionary.Default.Contains("furlong"));
            // Contains returns false for null, whereas LookupUnit(null) throws
            // ArgumentNullException.
            Assert.False(UnitDictionary.Default.Contains(null));
        }

        [Fact]
        public void ConvertsBetweenUnitsOfOneKind()
        {
            Assert.Equal(3.10685596, new UnitizedValue(5, "km").GetValueAs("mile"), 6);
            Assert.Equal(Math.PI / 2, new UnitizedValue(90, "deg").GetValueAs("rad"), 6);
            Assert.Throws<ArgumentException>(() => new UnitizedValue(1, "m").GetValueAs("sec"));
        }

        [Fact]
        public void ArithmeticKeepsTheUnitAndRefusesMixedKinds()
        {
            // Adding 1 km and 500 m gives 1500 meter, so the sum is expected in meters, not
            // kilometers.
            Assert.Equal("1500 meter", (new UnitizedValue(1, "km") + new UnitizedValue(500, "m")).ToString());
            Assert.Equal("6 meter", (new UnitizedValue(2, "m") * new UnitizedValue(3)).ToString());
            // Multiplying by a unitless value keeps the unit in either operand order.
            Assert.Equal("6 meter", (new UnitizedValue(3) * new UnitizedValue(2, "m")).ToString());
            Assert.Equal("2 radian", (new UnitizedValue(1, "rad") + new UnitizedValue(1, "rad")).ToString());
            Assert.Throws<ArgumentException>(() => new UnitizedValue(1, "m") + new UnitizedValue(1, "sec"));
            // Dividing like units throws instead of producing a unitless 3.
            Assert.Throws<ArgumentException>(() => new UnitizedValue(6, "m") / new UnitizedValue(2, "m"));
            // 1000 m equals the 1 km upper limit, so the limits are inclusive.
            Assert.True(UnitizedValue.ValidateWithLimits(new UnitizedValue(1000, "m"), new UnitizedValue(0, "km"), new UnitizedValue(1, "km")));
            Assert.True(new UnitizedValue(1, "km") > new UnitizedValue(999, "m"));
        }

        [Fact]
        public void SerializesAsXmlAndReadsBack()
        {
            var serializer = new DataContractSerializer(typeof(UnitizedValue));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, new UnitizedValue(2, "km"));
            Assert.Contains("<UnitPrimaryName>kilometer</UnitPrimaryName>", System.Text.Encoding.UTF8.GetString(stream.ToArray()));

            // Rewinding is required because WriteObject leaves the position at the end of the
            // stream.
            stream.Position = 0;
            var read = (UnitizedValue)serializer.ReadObject(stream);
            Assert.Equal(2000, read.GetValueAs("m"), 6);
            Assert.Equal(UnitType.Linear, read.CurrentUnits.DimensionType);
        }
    }
}
