namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Specifies that a type or member's return value references type is immutable.
    /// It is reserved for compiler usage
    /// </summary>
    [AttributeUsage(AttributeTargets.Struct
        | AttributeTargets.Class 
        | AttributeTargets.Method 
        | AttributeTargets.Property
        | AttributeTargets.Event
        | AttributeTargets.Parameter
        | AttributeTargets.ReturnValue
        | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class IsReadOnlyAttribute : Attribute { }
}
