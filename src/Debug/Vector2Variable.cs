/*
 * Keeps a bounded two-component debug setting. Step calls change one component picked by
 * valueindex, 0 for X and 1 for Y, by a tenth of, one or ten times that component of the interval,
 * and clamp it at the bound it moves toward. SetToMax and SetToMin replace both components.
 * SetPercent scales both components from min toward max, while GetPercent is fixed at 1.
 * ValuesToSet is 2, so an editor knows there are two components to address.
 */
using Microsoft.Xna.Framework;
using System;
using System.Diagnostics;

namespace MonoProtoFramework.Debug
{
    /// <summary>
    /// The debugger shows the Value property in place of the type name.
    /// </summary>
    [DebuggerDisplay("{Value}")]
    public class Vector2Variable : VariableBase
    {
        private Vector2 countervalue;

        private Vector2 minvalue;
        private Vector2 maxvalue;
        private Vector2 interval;

        int rounding;

        private Vector2 initialValue;

        public Vector2 Value
        {
            set
            {
                countervalue = value;
            }
            get { return countervalue; }
        }

        public Vector2 MinValue
        {
            get { return this.minvalue; }
        }

        public Vector2 MaxValue
        {
            get { return this.maxvalue; }
        }

        public Vector2 Interval
        {
            get { return this.interval; }
        }

        public Vector2Variable(Vector2 val, Vector2 min, Vector2 max, Vector2 inter, int rounding, string text)
        {
            this.initialValue = val;
            this.countervalue = val;

            this.minvalue = min;
            this.maxvalue = max;
            this.interval = inter;

            this.rounding = rounding;

            this.text = text;

            this.ValuesToSet = 2;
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
            // Returns 1 whatever the current value is, so a percent display always shows full.
            return 1;
        }

        public override void SetPercent(double newpercent)
        {
            // Scales by newpercent. For example, 0.5 gives min + 0.5 * (max -
            // min), and 0 gives min.
            this.Value = (this.maxvalue - this.minvalue) * new Vector2((float)newpercent, (float)newpercent) + this.minvalue;
        }

        public override void DecSmall(int valueindex = 0)
        {
            // Vector2 division divides each component, so an interval of (1, 20) gives a small
            // step of (0.1, 2).
            Decrement(interval / 10, valueindex);
        }

        public override void DecNormal(int valueindex = 0)
        {
            Decrement(interval, valueindex);
        }

        public override void DecLarge(int valueindex = 0)
        {
            Decrement(interval * 10, valueindex);
        }

        public void Decrement(Vector2 amount, int valueindex)
        {
            // Any index other than 0 or 1 throws, so callers must stay below ValuesToSet.
            if (valueindex == 0)
            {
                // countervalue is a struct field, so changing X in place updates the stored value
                // directly.
                countervalue.X -= amount.X;

                if (countervalue.X < minvalue.X)
                    countervalue.X = minvalue.X;
            }
            else if (valueindex == 1)
            {
                countervalue.Y -= amount.Y;

                if (countervalue.Y < minvalue.Y)
                    countervalue.Y = minvalue.Y;
            }
            else 
            {
                throw new Exception("Only expecting 0 or 1 value index....");
            }
        }

        public override void IncSmall(int valueindex = 0)
        {
            Increment(interval / 10, valueindex);
        }

        public override void IncNormal(int valueindex = 0)
        {
            Increment(interval, valueindex);
        }

        public override void IncLarge(int valueindex = 0)
        {
            Increment(interval * 10, valueindex);
        }

        /// <summary>
        /// Mirrors Decrement: only the selected component moves, clamped at its max.
        /// </summary>
        public void Increment(Vector2 amount, int valueindex)
        {
            if (valueindex == 0)
            {
                countervalue.X += amount.X;

                if (countervalue.X > maxvalue.X)
                    countervalue.X = maxvalue.X;
            }
            else if (valueindex == 1)
            {
                countervalue.Y += amount.Y;

                if (countervalue.Y > maxvalue.Y)
                    countervalue.Y = maxvalue.Y;
            }
            else
            {
                throw new Exception("Only expecting 0 or 1 value index....");
            }
        }

        public override void SetToMax(int valueindex = 0)
        {
            // Ignores valueindex and replaces both components, without rounding.
            countervalue = maxvalue;
        }

        public override void SetToMin(int valueindex = 0)
        {
            countervalue = minvalue;
        }

        public override string GetStringToDraw()
        {
            // {0} receives the whole Vector2, so both components appear through one placeholder.
            return string.Format(this.text, this.countervalue);
        }
    }
}
