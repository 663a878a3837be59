namespace UiPath.TorvaVio.Utils
{
    /// <summary>
    /// The argument guards called on the argument itself (<c>value.NotNull(nameof(value))</c>).
    /// </summary>
    internal static class CheckExtensions
    {
        public static void NotNull(this object value, string parameterName) => Check.NotNull(value, parameterName);
    }
}
