/*
 * Holds a tunable decimal value for debug adjustment. Each step is interval/10, interval or
 * interval×10 and clamps to the min-to-max range. Steps and percent changes are then rounded to a
 * fixed number of decimal places. ResetToDefault and SetNewDefault swap between the current value
 * and a remembered default. GetStringToDraw formats the value into the inherited text as a format
 * string.
 */
using System;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.Debug
{
    public class DecimalVariable : VariableBase
    {
        private decimal countervalue;
        private decimal minvalue;
        private decimal maxvalue;
        private decimal interval;
        private int rounding;
        /// <summary>
        /// Restored by ResetToDefault and overwritten by SetNewDefault.
        /// </summary>
        private decimal initialValue;
        public decimal Value
        {
            get { return countervalue; }
            set { countervalue = value; }
        }

        public decimal MinValue
        {
            get { return minvalue; }
        }

        public decimal MaxValue
        {
            get { return maxvalue; }
        }

        public decimal Interval
        {
            get { return interval; }
        }

        public DecimalVariable ( decimal val, decimal min, decimal max, decimal inter, int rounding, string text )
        {
            initialValue = val;
            countervalue = val;
            minvalue = min;
            maxvalue = max;
            interval = inter;
            this.rounding = rounding;
            this.text = text;
        }

        internal override void ResetToDefault()
        {
            countervalue = initialValue;
        }

        internal override void SetNewDefault()
        {
            initialValue = countervalue;
        }

        public override double GetPercent()
        {
            // Example: min 0, max 10 and value 2.5 give 0.25. If min equals max, the decimal
            // division throws DivideByZeroException.
            return (double)( ( countervalue - minvalue ) / ( maxvalue - minvalue ) );
        }

        public override void SetPercent ( double newpercent )
        {
            // Example: 0.5 with min 0, max 10 and rounding 1 gives 5.0. There is no clamping, so
            // fractions outside 0–1 give values outside the range.
            decimal newvalue = ( maxvalue - minvalue ) * (decimal)newpercent + minvalue;

            RoundToNewValue( newvalue );
        }

        private void RoundToNewValue ( decimal newvalue )
        {
            // decimal Math.Round defaults to banker's rounding, so 2.25 with rounding 1 becomes
            // 2.2.
            Value = Math.Round( newvalue, rounding );
        }
        public override void DecSmall ( int valueindex = 0 )
        {
            Decrement( interval / 10 );
        }
        public override void DecNormal ( int valueindex = 0 )
        {
            Decrement( interval );
        }

        public override void DecLarge ( int valueindex = 0 )
        {
            Decrement( interval * 10 );
        }

        public void Decrement ( decimal amount )
        {
            // Clamps before rounding. Example: value 1.0, min 0 and interval 0.5; DecLarge
            // subtracts 5, giving -4, which is clamped to 0.
            countervalue -= amount;

            if ( countervalue < minvalue )
                countervalue = minvalue;

            RoundToNewValue( countervalue );
        }

        public override void IncSmall ( int valueindex = 0 )
        {
            Increment( interval / 10 );
        }
        public override void IncNormal ( int valueindex = 0 )
        {
            Increment( interval );
        }

        public override void IncLarge ( int valueindex = 0 )
        {
            Increment( interval * 10 );
        }

        public void Increment ( decimal amount )
        {
            // Mirrors Decrement, clamping to the maximum.
            countervalue += amount;

            if ( countervalue > maxvalue )
                countervalue = maxvalue;

            RoundToNewValue( countervalue );
        }
        public override void SetToMax ( int valueindex = 0 )
        {
            // Sets the bound directly, without rounding.
            countervalue = maxvalue;
        }

        public override void SetToMin ( int valueindex = 0 )
        {
            countervalue = minvalue;
        }

        public override string GetStringToDraw ()
        {
            // text is a format string, so the value goes in wherever {0} appears.
            return string.Format( text, countervalue );
        }
    }
}
