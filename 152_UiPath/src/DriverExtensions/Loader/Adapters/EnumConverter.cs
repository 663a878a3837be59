/*
 * Maps an enum value between two enum types by member name, not by number: Chrome in the source
 * becomes Chrome in the target whatever their numeric values. A name the target lacks throws
 * MissingEnumException, which ExceptionGuard catches.
 */
using UiPath.DriverExtensions.Loader.Exceptions;

namespace UiPath.DriverExtensions.Loader.Adapters
{
    internal static class EnumConverter
    {
        public static TTarget Convert<TSource, TTarget>(TSource sourceValue)
            where TSource : Enum
            where TTarget : Enum
        {
            var sourceName = sourceValue.ToString();
            if (Enum.IsDefined(typeof(TTarget), sourceName))
            {
                return (TTarget)Enum.Parse(typeof(TTarget), sourceName);
            }
            // Simulate the missing member because the enum value is missing
            throw new MissingEnumException($"Enum value {typeof(TTarget).Name}.{sourceName} is missing.");
        }
    }
}
