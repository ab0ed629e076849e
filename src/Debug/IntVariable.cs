/*
 * Keeps a bounded integer debug setting. Step calls move it by a tenth of, one or ten times the
 * interval using integer arithmetic and clamp at the bound being approached, with no rounding
 * step. The percent calls map the value to and from its place between min and max. Unlike the
 * other numeric variables, min and max can be changed after construction. The constructor's value
 * serves as the default until SetNewDefault.
 */
namespace MonoProtoFramework.Debug
{
    public class IntVariable : VariableBase
    {
        private int countervalue;

        private int minvalue;
        private int maxvalue;
        private int interval;

        private int initialValue;

        public int Value
        {
            set
            {
                countervalue = value;
            }
            get { return countervalue; }
        }

        public int MinValue
        {
            set { this.minvalue = value; }
            get { return this.minvalue; }
        }

        public int MaxValue
        {
            set { this.maxvalue = value; }
            get { return this.maxvalue; }
        }

        public int Interval
        {
            get { return this.interval; }
        }

        /// <summary>
        /// Treats Value as a percentage and cubes it: 50 gives 0.5 cubed, which is 0.125, and 100
        /// gives 1.
        /// </summary>
        public float GetAsVolume()
        {
            float newvol = Value / 100f;

            return newvol * newvol * newvol;
        }

        public IntVariable(int val, int min, int max, int inter, string text)
        {
            this.initialValue = val;
            this.countervalue = val;

            this.minvalue = min;
            this.maxvalue = max;
            this.interval = inter;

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
            return (double)(this.countervalue - this.minvalue) / (double)(this.maxvalue - this.minvalue);
        }

        public override void SetPercent(double newpercent)
        {
            // The product is truncated toward zero by the int cast before min is added: min 0, max
            // 10 and 0.55 give 5. No clamping is applied.
            this.Value = (int)((this.maxvalue - this.minvalue) * newpercent) + this.minvalue;
        }

        public override void DecSmall(int valueindex = 0)
        {
            // Integer division: an interval below 10 makes the small step 0, and an interval of 25
            // gives 2.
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

        public void Decrement(int amount)
        {
            this.countervalue -= amount;

            if (this.countervalue < this.minvalue)
                this.countervalue = this.minvalue;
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

        public void Increment(int amount)
        {
            this.countervalue += amount;

            if (this.countervalue > this.maxvalue)
                this.countervalue = this.maxvalue;
        }

        /// <summary>
        /// Setting min or max through the properties does not re-clamp the current value.
        /// </summary>
        public override void SetToMax(int valueindex = 0)
        {
            this.countervalue = this.maxvalue;
        }

        public override void SetToMin(int valueindex = 0)
        {
            this.countervalue = this.minvalue;
        }

        public override string GetStringToDraw()
        {
            return string.Format(this.text, this.countervalue);
        }
    }
}
