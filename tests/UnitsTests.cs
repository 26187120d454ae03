using System;
using Torvitec.Framework;
using Xunit;

namespace Tests
{
    public class UnitsTests
    {
        [Fact]
        public void ConvertsKilometersToMiles()
        {
            var value = new UnitizedValue(5, "km");
            Assert.Equal(3.10685596, value.GetValueAs("mile"), 6);
        }
    }
}
