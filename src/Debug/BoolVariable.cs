/*
 * Holds an on/off debug setting that a generic editor drives through the VariableBase step calls.
 * Every increment, decrement, max or min call flips the flag, and the percent view reports it as 0
 * or 1. The constructor's value is both the live value and the default that ResetToDefault
 * restores, and SetNewDefault makes the current value the new default.
 */
namespace MonoProtoFramework.Debug
{
    public class BoolVariable : VariableBase
    {
        private bool countervalue;
        /// <summary>
        /// Restored by ResetToDefault and overwritten by SetNewDefault; the Value setter leaves it
        /// alone.
        /// </summary>
        private bool initialValue;
        public bool Value
        {
            set
            {
                countervalue = value;
            }
            get { return countervalue; }
        }

        public BoolVariable(bool defaultvalue, string text)
        {
            this.initialValue = defaultvalue;
            this.countervalue = defaultvalue;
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

        /// <summary>
        /// All eight step methods ignore valueindex and toggle, so two calls in a row return to the
        /// starting value.
        /// </summary>
        public override void DecSmall(int valueindex = 0)
        {
            countervalue = !countervalue;
        }

        public override void DecNormal(int valueindex = 0)
        {
            countervalue = !countervalue;
        }

        public override void DecLarge(int valueindex = 0)
        {
            countervalue = !countervalue;
        }

        public override void IncSmall(int valueindex = 0)
        {
            countervalue = !countervalue;
        }

        public override void IncNormal(int valueindex = 0)
        {
            countervalue = !countervalue;
        }

        public override void IncLarge(int valueindex = 0)
        {
            countervalue = !countervalue;
        }

        public override void SetToMax(int valueindex = 0)
        {
            countervalue = !countervalue;
        }

        public override void SetToMin(int valueindex = 0)
        {
            countervalue = !countervalue;
        }

        public override string GetStringToDraw()
        {
            // text is a format string; {0} receives the bool, which string.Format renders as True
            // or False.
            return string.Format(this.text, this.countervalue);
        }

        public override double GetPercent()
        {
            // Returns 0 or 1, matching the 0 to 1 fraction the numeric variables return.
            return countervalue ? 1 : 0;
        }

        /// <summary>
        /// Left empty, so a percent-based control cannot change a bool.
        /// </summary>
        public override void SetPercent(double newpercent)
        {
        }
    }
}
