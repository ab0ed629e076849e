/*
 * Holds a tunable Vector3 for debug adjustment. Each step changes one component, selected by
 * valueindex 0, 1 or 2 for X, Y or Z. That component is clamped on its own to its own bound.
 * SetPercent applies one fraction to all three components, and neither path rounds the value.
 * SetToMax and SetToMin replace the whole vector whatever the index, and the defaults work as in
 * the decimal variant.
 */
using Microsoft.Xna.Framework;
using System;

namespace MonoProtoFramework.Debug
{
    public class Vector3Variable : VariableBase
    {
        private Vector3 countervalue;
        private Vector3 minvalue;
        private Vector3 maxvalue;
        private Vector3 interval;
        private int rounding;
        private Vector3 initialValue;
        public Vector3 Value
        {
            get { return countervalue; }
            set { countervalue = value; }
        }

        public Vector3 MinValue
        {
            get { return minvalue; }
        }

        public Vector3 MaxValue
        {
            get { return maxvalue; }
        }

        public Vector3 Interval
        {
            get { return interval; }
        }

        public Vector3Variable ( Vector3 val, Vector3 min, Vector3 max, Vector3 inter, int rounding, string text )
        {
            initialValue = val;
            countervalue = val;
            minvalue = min;
            maxvalue = max;
            interval = inter;
            this.rounding = rounding;
            this.text = text;
            // Three adjustable components, matching the index range accepted by Increment and
            // Decrement.
            ValuesToSet = 3;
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
            return 1.0;
        }

        /// <summary>
        /// Maps a fraction onto the min-to-max range linearly, so a fraction of 0 yields
        /// the minimum in each component.
        /// </summary>
        public override void SetPercent ( double newpercent )
        {
            // Example: min (0,0,0), max (10,20,30) and 0.5 give (5,10,15). The result is neither
            // clamped nor rounded.
            Value = ( maxvalue - minvalue ) * new Vector3( (float)newpercent, (float)newpercent, (float)newpercent ) + minvalue;
        }
        public override void DecSmall ( int valueindex = 0 )
        {
            // The interval is divided per component, but only the selected component is used.
            Decrement( interval / 10, valueindex );
        }
        public override void DecNormal ( int valueindex = 0 )
        {
            Decrement( interval, valueindex );
        }

        public override void DecLarge ( int valueindex = 0 )
        {
            Decrement( interval * 10, valueindex );
        }

        public void Decrement ( Vector3 amount, int valueindex )
        {
            // Only the selected component changes and only its lower bound is checked; the other
            // two are untouched.
            if ( valueindex == 0 )
            {
                countervalue.X -= amount.X;

                if ( countervalue.X < minvalue.X )
                    countervalue.X = minvalue.X;
            }
            else if ( valueindex == 1 )
            {
                countervalue.Y -= amount.Y;

                if ( countervalue.Y < minvalue.Y )
                    countervalue.Y = minvalue.Y;
            }
            else if ( valueindex == 2 )
            {
                countervalue.Z -= amount.Z;

                if ( countervalue.Z < minvalue.Z )
                    countervalue.Z = minvalue.Z;
            }
            else
                throw new Exception( "Only expecting 0 or 1 or 2 value index...." );
        }

        public override void IncSmall ( int valueindex = 0 )
        {
            Increment( interval / 10, valueindex );
        }
        public override void IncNormal ( int valueindex = 0 )
        {
            Increment( interval, valueindex );
        }

        public override void IncLarge ( int valueindex = 0 )
        {
            Increment( interval * 10, valueindex );
        }

        public void Increment ( Vector3 amount, int valueindex )
        {
            if ( valueindex == 0 )
            {
                // Example: X 9.5, max X 10 and interval X 1; IncNormal(0) adds 1 to get 10.5,
                // which is clamped to 10.
                countervalue.X += amount.X;

                if ( countervalue.X > maxvalue.X )
                    countervalue.X = maxvalue.X;
            }
            else if ( valueindex == 1 )
            {
                countervalue.Y += amount.Y;

                if ( countervalue.Y > maxvalue.Y )
                    countervalue.Y = maxvalue.Y;
            }
            else if ( valueindex == 2 )
            {
                countervalue.Z += amount.Z;

                if ( countervalue.Z > maxvalue.Z )
                    countervalue.Z = maxvalue.Z;
            }
            else
                throw new Exception( "Only expecting 0 or 1 value index...." );
        }
        public override void SetToMax ( int valueindex = 0 )
        {
            // Replaces all three components, whatever valueindex is.
            countervalue = maxvalue;
        }

        public override void SetToMin ( int valueindex = 0 )
        {
            countervalue = minvalue;
        }

        public override string GetStringToDraw ()
        {
            // The Vector3 is inserted into the format string through its own ToString.
            return string.Format( text, countervalue );
        }
    }
}
