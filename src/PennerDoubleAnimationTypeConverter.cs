/*
 * Converts PennerDoubleAnimation.Equations values to and from their member names as strings.
 */
namespace MonoProtoFramework
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    public class PennerDoubleAnimationTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        /// <summary>
        /// Compares the value's text with each member name, case-sensitively; text that matches no
        /// member returns null instead of throwing.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            foreach (object result in Enum.GetValues(typeof(PennerDoubleAnimation.Equations)))
            {
                if (Enum.GetName(typeof(PennerDoubleAnimation.Equations), result) == value.ToString())
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Casts value to Equations and returns its name; destinationType is not checked, and a
        /// null value returns null.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value != null)
            {
                return ((PennerDoubleAnimation.Equations)value).ToString();
            }

            return null;
        }
    }
}
