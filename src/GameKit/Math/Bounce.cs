namespace GameKit.Math
{
    /// <summary>
    /// Robert Penner's bounce easing: t time, b start value, c change, d duration.
    /// </summary>
    public static class Bounce
    {
        public static double EaseOut(double t, double b, double c, double d)
        {
            if ((t /= d) < 1 / 2.75)
            {
                return c * (7.5625 * t * t) + b;
            }
            if (t < 2 / 2.75)
            {
                return c * (7.5625 * (t -= 1.5 / 2.75) * t + 0.75) + b;
            }
            if (t < 2.5 / 2.75)
            {
                return c * (7.5625 * (t -= 2.25 / 2.75) * t + 0.9375) + b;
            }
            return c * (7.5625 * (t -= 2.625 / 2.75) * t + 0.984375) + b;
        }
    }
}
