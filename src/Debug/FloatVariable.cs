/*
 * Keeps a bounded float debug setting with a step interval and a count of decimals, the float
 * counterpart of DoubleVariable. Step calls move the value by a tenth of, one or ten intervals,
 * clamp it at the bound being approached and round it. Percent calls convert to and from the
 * value's position between min and max. The constructor's value is the default for ResetToDefault
 * until SetNewDefault overwrites it.
 */
using System;

namespace MonoProtoFramework.Debug
{
    public class FloatVariable : VariableBase
    {
        private float countervalue;

        private float minvalue;
        private float maxvalue;
        private float interval;

        /// <summary>
        /// Decimal places for Math.Round on a decimal, which accepts 0 to 28 and throws
        /// ArgumentOutOfRangeException otherwise.
        /// </summary>
        int rounding;

        private float initialValue;

        public float Value
        {
            set
            {
                countervalue = value;
            }
            get { return countervalue; }
        }

        public float MinValue
        {
            get { return this.minvalue; }
        }

        public float MaxValue
        {
            get { return this.maxvalue; }
        }

        public float Interval
        {
            get { return this.interval; }
        }

        public FloatVariable(float val, float min, float max, float inter, int rounding, string text)
        {
            this.initialValue = val;
            this.countervalue = val;

            this.minvalue = min;
            this.maxvalue = max;
            this.interval = inter;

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
            // Computed in float and widened to double on return; 7.5 between 5 and 10 gives 0.5.
            return (countervalue - this.minvalue) / (this.maxvalue - this.minvalue);
        }

        public override void SetPercent(double newpercent)
        {
            // Computed in double from the float bounds, then narrowed to float before rounding.
            // There is no clamping, so a newpercent outside 0 to 1 leaves the range.
            float newval = (float)((this.maxvalue - this.minvalue) * newpercent + this.minvalue);
            RoundToNewValue(newval);
        }

        private void RoundToNewValue(double newvalue)
        {
            // Rounding goes through decimal. The cast throws OverflowException for NaN, infinity
            // or magnitudes beyond the decimal range. Math.Round on a decimal rounds halves to the
            // even digit, and the result is narrowed back to float.
            this.Value = (float)Math.Round((decimal)newvalue, this.rounding);
        }

        public override void DecSmall(int valueindex = 0)
        {
            Decrement(interval / 10);
        }

        public override void DecNormal(int valueindex = 0)
        {
            Decrement(interval);
        }

        public override void DecLarge(int valueindex = 0)
        {
            Decrement(interval * 10);
        }

        /// <summary>
        /// Decrement and Increment are public, so callers may step by any amount; each clamps only
        /// at the bound it moves toward, then rounds.
        /// </summary>
        public void Decrement(float amount)
        {
            countervalue -= amount;

            if (countervalue < minvalue)
                countervalue = minvalue;

            RoundToNewValue(countervalue);
        }

        public override void IncSmall(int valueindex = 0)
        {
            Increment(interval / 10);
        }

        public override void IncNormal(int valueindex = 0)
        {
            Increment(interval);
        }

        public override void IncLarge(int valueindex = 0)
        {
            Increment(interval * 10);
        }

        public void Increment(float amount)
        {
            countervalue += amount;

            if (countervalue > maxvalue)
                countervalue = maxvalue;

            RoundToNewValue(countervalue);
        }

        public override void SetToMax(int valueindex = 0)
        {
            // Sets the bound without rounding.
            countervalue = maxvalue;
        }

        public override void SetToMin(int valueindex = 0)
        {
            countervalue = minvalue;
        }

        public override string GetStringToDraw()
        {
            return string.Format(this.text, this.countervalue);
        }
    }
}
