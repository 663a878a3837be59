namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Lets the compiler emit init-only setters (records) for frameworks that lack this type.
    /// </summary>
    internal static class IsExternalInit
    {
    }
}
