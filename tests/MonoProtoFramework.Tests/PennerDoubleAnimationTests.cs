/*
 * Tests easing equations at their start, midpoint and end, and the type converter that maps
 * equation names to the Equations enum and back.
 */
using System;
using MonoProtoFramework;
using Xunit;

namespace MonoProtoFramework.Tests
{
    public class PennerDoubleAnimationTests
    {
        /// <summary>
        /// Each entry pairs an equation with its value at half the duration for begin 0 and change
        /// 1; for BackEaseIn that is 0.125 × (2.70158 − 3.40316) ≈ −0.0877, below the begin value
        /// because back easing overshoots.
        /// </summary>
        public static TheoryData<Func<double, double, double, double, double>, double> Equations = new TheoryData<Func<double, double, double, double, double>, double>
        {
            // The equation and its value halfway, for a start of 0 and a change of 1.
            { PennerDoubleAnimation.QuadEaseIn, 0.25 },
            { PennerDoubleAnimation.QuadEaseOut, 0.75 },
            { PennerDoubleAnimation.BackEaseIn, 0.125 * (2.70158 - 2 * 1.70158) },
            { PennerDoubleAnimation.BackEaseOut, 1 + 0.125 * (2 * 1.70158 - 2.70158) },
        };

        [Theory]
        [MemberData(nameof(Equations))]
        public void EquationStartsAtBeginPassesItsMidpointAndEndsAtBeginPlusChange(Func<double, double, double, double, double> equation, double halfway)
        {
            // Arguments run time, begin, change, duration: with begin 10, change 20 and duration
            // 2, time 0 gives 10, time 1 gives 10 + 20 × halfway and time 2 gives 30, each
            // compared to 9 decimal places.
            Assert.Equal(10, equation(0, 10, 20, 2), 9);
            Assert.Equal(10 + 20 * halfway, equation(1, 10, 20, 2), 9);
            Assert.Equal(30, equation(2, 10, 20, 2), 9);
        }

        [Fact]
        public void TypeConverterTurnsNamesIntoEquationsAndBack()
        {
            PennerDoubleAnimationTypeConverter converter = new PennerDoubleAnimationTypeConverter();
            Assert.Equal(PennerDoubleAnimation.Equations.BackEaseOut, converter.ConvertFrom(null, null, "BackEaseOut"));
            // Lookup by name is case-sensitive, so a lowercase name gives null rather than an
            // equation.
            Assert.Null(converter.ConvertFrom(null, null, "backeaseout"));
            Assert.Equal("QuadEaseIn", converter.ConvertTo(null, null, PennerDoubleAnimation.Equations.QuadEaseIn, typeof(string)));
        }
    }
}
