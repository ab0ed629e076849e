/*
 * Holds a bounded double debug setting with a step size and a number of decimals to keep. Step
 * calls move the value by a tenth of, one or ten times the interval. They clamp at the bound in
 * the direction of travel, then round with Math.Round. The percent methods map the value to and
 * from its place between min and max. The starting value is also the default for ResetToDefault
 * until SetNewDefault replaces it.
 */
using System;

namespace MonoProtoFramework.Debug
{
    public class DoubleVariable : VariableBase
    {
        private double countervalue;

        private double minvalue;
        private double maxvalue;
        private double interval;

        /// <summary>
        /// Decimal places passed to Math.Round; Math.Round(double, int) throws
        /// ArgumentOutOfRangeException outside 0 to 15.
        /// </summary>
        int rounding;

        private double initialValue;

        public double Value
        {
            set
            {
                countervalue = value;
            }
            get { return countervalue; }
        }

        public double MinValue
        {
            get { return this.minvalue; }
        }

        public double MaxValue
        {
            get { return this.maxvalue; }
        }

        public double Interval
        {
            get { return this.interval; }
        }

        public DoubleVariable(double val, double min, double max, double inter, int rounding, string text)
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
            // Fraction of the way from min to max, for example 2.5 in 0 to 10 gives 0.25.
            return (countervalue - this.minvalue) / (this.maxvalue - this.minvalue);
        }

        public override void SetPercent(double newpercent)
        {
            // Not clamped: a newpercent outside 0 to 1 produces a value outside min to max. With
            // min 0, max 10, newpercent 0.25 and rounding 1 the result is 2.5.
            double newval = (this.maxvalue - this.minvalue) * newpercent + this.minvalue;
            RoundToNewValue(newval);
        }

        private void RoundToNewValue(double newvalue)
        {
            // Math.Round without a MidpointRounding argument rounds halves to the nearest even
            // digit.
            this.Value = Math.Round(newvalue, this.rounding);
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

        public void Decrement(double amount)
        {
            countervalue -= amount;

            // Only the lower bound is checked, since a decrement by a positive amount can only
            // move the value down.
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

        public void Increment(double amount)
        {
            countervalue += amount;

            if (countervalue > maxvalue)
                countervalue = maxvalue;

            RoundToNewValue(countervalue);
        }

        public override void SetToMax(int valueindex = 0)
        {
            // Sets the bound directly, skipping the rounding that the step methods apply.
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
