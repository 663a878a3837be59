namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Lets records compile for .NET Framework, which lacks this marker type.
    /// </summary>
    internal static class IsExternalInit
    {
    }
}
