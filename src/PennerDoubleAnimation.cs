namespace MonoProtoFramework
{
    /// <summary>
    /// Robert Penner's easing equations. Each takes t, the time since the start, b, the value at
    /// the start, c, the change from start to end, and d, the duration; t = 0 gives b and t = d
    /// gives b + c.
    /// </summary>
    public static class PennerDoubleAnimation
    {
        /// <summary>
        /// The overshoot of the Back equations: about 10% past the end value.
        /// </summary>
        const double BackOvershoot = 1.70158;

        public enum Equations
        {
            QuadEaseOut,
            QuadEaseIn,
            BackEaseOut,
            BackEaseIn
        }

        /// <summary>
        /// Decelerates from full speed to zero.
        /// </summary>
        public static double QuadEaseOut(double t, double b, double c, double d)
        {
            t /= d;
            return -c * t * (t - 2) + b;
        }

        /// <summary>
        /// Accelerates from zero speed.
        /// </summary>
        public static double QuadEaseIn(double t, double b, double c, double d)
        {
            t /= d;
            return c * t * t + b;
        }

        /// <summary>
        /// Overshoots the end value, then settles back onto it.
        /// </summary>
        public static double BackEaseOut(double t, double b, double c, double d)
        {
            t = t / d - 1;
            return c * (t * t * ((BackOvershoot + 1) * t + BackOvershoot) + 1) + b;
        }

        /// <summary>
        /// Backs away from the start value first, then accelerates to the end.
        /// </summary>
        public static double BackEaseIn(double t, double b, double c, double d)
        {
            t /= d;
            return c * t * t * ((BackOvershoot + 1) * t - BackOvershoot) + b;
        }
    }
}
