namespace RalveZo.Common.Math
{
    public static class Math
    {
        /// <summary>
        /// True when a and b differ by no more than the tolerance.
        /// </summary>
        public static bool IsAlmostEqual(double a, double b, double tolerance)
        {
            return System.Math.Abs(a - b) <= tolerance;
        }

        public static double InToFt(double inches)
        {
            return inches / 12.0;
        }

        public static double Angle2Rads(double degrees)
        {
            return degrees * System.Math.PI / 180.0;
        }
    }
}
