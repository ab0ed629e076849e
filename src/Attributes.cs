/*
 * Declares attributes that reflection code reads from fields and properties. Most carry no data;
 * TooltipAttribute and LinkedTagAttribute hold strings given where the attribute is applied. The
 * three counter attributes store a Min and Max and turn one reflected member of a given object
 * into an IntVariable, FloatVariable or DoubleVariable. Each passes the member's current value,
 * the bounds, the range divided by BaseGame.SLIDER_WIDTH, and a label made of the member's name
 * followed by a {0} placeholder.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.Debug;
using System;
using System.Linq;

namespace MonoProtoFramework
{
    //used in save interface
    public class TooltipAttribute : System.Attribute
    {
        public string Text;

        public TooltipAttribute(string text)
        {
            Text = text;
        }
    }

    public class LinkedTagAttribute : System.Attribute
    {
        public string[] FormattedTags;

        /// <summary>
        /// Because the parameter uses params, [LinkedTag] with no arguments stores an empty array,
        /// not null.
        /// </summary>
        public LinkedTagAttribute(params string[] tags)
        {
            FormattedTags = tags;
        }
    }

    public class NameAttribute : System.Attribute
    {
        public NameAttribute()
        {
        }
    }

    public class ReflectAttribute : System.Attribute
    {
        public ReflectAttribute()
        {
        }
    }

    public class DataEditIgnoreAttribute : System.Attribute
    {
        public DataEditIgnoreAttribute()
        {
        }
    }

    public class CanRemoveFromListAttribute: System.Attribute
    {
        public CanRemoveFromListAttribute()
        {
        }
    }
    public class DataEditNoListAddAttribute: System.Attribute
    {
        public DataEditNoListAddAttribute()
        {
        }
    }

    public class CounterAttribute : System.Attribute
    {
        public int Min;
        public int Max;
        public CounterAttribute(int min, int max)
        {
            Min = min;
            Max = max;
        }
        /// <summary>
        /// The value is unboxed with (int), so the property must hold an int, and any other type
        /// throws InvalidCastException. The range is integer-divided and then floored at 1: with
        /// Min 0, Max 10 and a SLIDER_WIDTH above 10, 10 / SLIDER_WIDTH is 0, so 1 is passed
        /// instead.
        /// </summary>
        public IntVariable GetIntVariable(System.Reflection.PropertyInfo property, object objectWithProperty)
        {
            return new IntVariable((int)property.GetValue(objectWithProperty), Min, Max, Math.Max(1, (Max - Min)/BaseGame.SLIDER_WIDTH), property.Name + ":{0}");
        }
        /// <summary>
        /// Same as the property overload, but reads a field.
        /// </summary>
        public IntVariable GetIntVariable(System.Reflection.FieldInfo field, object objectWithProperty)
        {
            return new IntVariable((int)field.GetValue(objectWithProperty), Min, Max, Math.Max(1, (Max - Min)/BaseGame.SLIDER_WIDTH), field.Name + ":{0}");
        }
    }

    public class FloatCounterAttribute : System.Attribute
    {
        public float Min;
        public float Max;
        public FloatCounterAttribute(float min, float max)
        {
            Min = min;
            Max = max;
        }
        /// <summary>
        /// Unlike the int version, the range quotient is not floored, so Max equal to Min passes 0.
        /// The member must hold a boxed float; a double member fails the cast.
        /// </summary>
        public FloatVariable GetFloatVariable(System.Reflection.PropertyInfo property, object objectWithProperty)
        {
            return new FloatVariable((float)property.GetValue(objectWithProperty), Min, Max, (Max - Min) / BaseGame.SLIDER_WIDTH, 2, property.Name + ":{0}");
        }
        public FloatVariable GetFloatVariable(System.Reflection.FieldInfo field, object objectWithProperty)
        {
            return new FloatVariable((float)field.GetValue(objectWithProperty), Min, Max, (Max - Min) / BaseGame.SLIDER_WIDTH, 2, field.Name + ":{0}");
        }
    }

    public class DoubleCounterAttribute : System.Attribute
    {
        public double Min;
        public double Max;
        public DoubleCounterAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
        /// <summary>
        /// Returns a DoubleVariable. The member must hold a boxed double, because (double) on a
        /// boxed float or int throws InvalidCastException.
        /// </summary>
        public DoubleVariable GetFloatVariable(System.Reflection.PropertyInfo property, object objectWithProperty)
        {
            return new DoubleVariable((double)property.GetValue(objectWithProperty), Min, Max, (Max - Min) / BaseGame.SLIDER_WIDTH, 2, property.Name + ":{0}");
        }
        public DoubleVariable GetFloatVariable(System.Reflection.FieldInfo field, object objectWithProperty)
        {
            return new DoubleVariable((double)field.GetValue(objectWithProperty), Min, Max, (Max - Min) / BaseGame.SLIDER_WIDTH, 2, field.Name + ":{0}");
        }
    }
}
