namespace UiPath.TorvaVio.Data.Utils
{
    /// <summary>
    /// Compares coordinates with a tolerance, so values that differ by less than the precision count as equal.
    /// </summary>
    internal static class PrecisionComparer
    {
        public const double DefaultPrecision = 1e-6;

        public static bool GreaterOrEqual(this double value, double other, double precision = DefaultPrecision)
        {
            return value > other || System.Math.Abs(value - other) <= precision;
        }

        public static bool LessOrEqual(this double value, double other, double precision = DefaultPrecision)
        {
            return value < other || System.Math.Abs(value - other) <= precision;
        }

        public static bool IsZero(this double value, double precision = DefaultPrecision)
        {
            return System.Math.Abs(value) <= precision;
        }
    }
}
