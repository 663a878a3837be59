namespace System
{
    /// <summary>
    /// What newer frameworks' Type offers and .NET Framework lacks, for the code that the plug-in compiles from
    /// the .NET parts (part 436's type extensions).
    /// </summary>
    internal static class TypePolyfills
    {
        /// <summary>Whether a value of this type can be assigned to a variable of the target type.</summary>
        public static bool IsAssignableTo(this Type type, Type targetType) => targetType?.IsAssignableFrom(type) ?? false;
    }
}
