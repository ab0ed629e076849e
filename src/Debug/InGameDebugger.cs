/*
 * Six small holder classes each pair one value of a given type with a composite format string, so
 * an on-screen debug display can show a changing number or vector. Each class is built with a
 * starting value and its text, lets the value be read and set as often as needed, and exposes the
 * text as read-only. GetStringToDraw builds the line to show by passing the text to string.Format,
 * with the value as the only argument, so the value lands wherever the text holds {0}.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonoProtoFramework.Debug
{
    /// <summary>
    /// Holds an int counter, that updates in its string.
    /// </summary>
    class IntCounter
    {
        private int countervalue;
        public int Value
        {
            get { return countervalue; }
            set { this.countervalue = value; }
        }
        private string text;

        public string Text
        {
            get { return text; }
        }

        public IntCounter(int val, string text)
        {
            this.countervalue = val;
            this.text = text;
        }

        /// <summary>
        /// The text is the format and the value is argument zero. For example, new IntCounter(3,
        /// "Lives: {0}").GetStringToDraw() gives "Lives: 3". A text without {0} shows no value. A
        /// text that refers to {1} or has unmatched braces makes string.Format throw a
        /// FormatException.
        /// </summary>
        public string GetStringToDraw()
        {
            return string.Format(this.text, this.countervalue);
        }
    }

    /// <summary>
    /// Holds a double counter, that updates in its string.
    /// </summary>
    class DoubleCounter
    {
        private double countervalue;
        public double Value
        {
            get { return countervalue; }
            set { this.countervalue = value; }
        }
        private string text;

        public string Text
        {
            get { return text; }
        }

        public DoubleCounter(double val, string text)
        {
            this.countervalue = val;
            this.text = text;
        }

        /// <summary>
        /// Formats the way IntCounter does. string.Format uses the current culture, so the decimal
        /// separator of the double can differ between machines.
        /// </summary>
        public string GetStringToDraw()
        {
            return string.Format(this.text, this.countervalue);
        }
    }
    /// <summary>
    /// Holds a decimal counter, that updates in its string.
    /// </summary>
    class DecimalCounter
    {
        private decimal countervalue;
        public decimal Value
        {
            get { return countervalue; }
            set { this.countervalue = value; }
        }
        private string text;

        public string Text
        {
            get { return text; }
        }

        public DecimalCounter(decimal val, string text)
        {
            this.countervalue = val;
            this.text = text;
        }

        public string GetStringToDraw()
        {
            return string.Format(this.text, this.countervalue);
        }
    }

    /// <summary>
    /// Holds a float counter, that updates in its string.
    /// </summary>
    class FloatCounter
    {
        private float countervalue;
        public float Value
        {
            get { return countervalue; }
            set { this.countervalue = value; }
        }
        private string text;

        public string Text
        {
            get { return text; }
        }

        public FloatCounter(float val, string text)
        {
            this.countervalue = val;
            this.text = text;
        }

        /// <summary>
        /// Formats the way IntCounter does, with the float formatted in the current culture.
        /// </summary>
        public string GetStringToDraw()
        {
            return string.Format(this.text, this.countervalue);
        }
    }
    /// <summary>
    /// Holds a vector 2 counter, that updates in its string.
    /// </summary>
    class Vector2Counter
    {
        private Vector2 countervalue;
        public Vector2 Value
        {
            get { return countervalue; }
            set { this.countervalue = value; }
        }
        private string text;

        public string Text
        {
            get { return text; }
        }

        public Vector2Counter(Vector2 val, string text)
        {
            this.countervalue = val;
            this.text = text;
        }

        /// <summary>
        /// The vector is passed to string.Format as one argument, so {0} is replaced by Vector2's
        /// own ToString text rather than by separate X and Y values.
        /// </summary>
        public string GetStringToDraw()
        {
            return string.Format(this.text, this.countervalue);
        }
    }

    /// <summary>
    /// Holds a vector 3 counter, that updates in its string.
    /// </summary>
    class Vector3Counter
    {
        private Vector3 countervalue;
        public Vector3 Value
        {
            get { return countervalue; }
            set { this.countervalue = value; }
        }
        private string text;

        public string Text
        {
            get { return text; }
        }

        public Vector3Counter(Vector3 val, string text)
        {
            this.countervalue = val;
            this.text = text;
        }

        /// <summary>
        /// Formats the way Vector2Counter does: {0} takes the whole Vector3's ToString text.
        /// </summary>
        public string GetStringToDraw()
        {
            return string.Format(this.text, this.countervalue);
        }
    }


}
