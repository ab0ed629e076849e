/*
 * Declares the operations every debug variable exposes, so an editor can step, jump to a bound,
 * scale by percent, reset or replace the default, and draw any variable without knowing its type.
 */
using System.Diagnostics;

namespace MonoProtoFramework.Debug
{
    public abstract class VariableBase
    {
        /// <summary>
        /// How many components valueindex can select; stays 1 unless a subclass raises it, as
        /// Vector2Variable does with 2.
        /// </summary>
        public int ValuesToSet = 1;
        internal string text;
        public string Text
        {
            set { this.text = value; }
            get { return this.text; }
        }

        public abstract void DecSmall(int valueindex = 0);
        public abstract void DecNormal(int valueindex = 0);
        public abstract void DecLarge(int valueindex = 0);

        public abstract void IncSmall(int valueindex = 0);
        public abstract void IncNormal(int valueindex = 0);
        public abstract void IncLarge(int valueindex = 0);

        public abstract void SetToMax(int valueindex = 0);
        public abstract void SetToMin(int valueindex = 0);

        public abstract double GetPercent();

        public abstract void SetPercent(double newpercent);

        internal abstract void ResetToDefault();
        internal abstract void SetNewDefault();

        public virtual string GetStringToDraw()
        {
            return "This should have been overriden...";
        }
    }
}
