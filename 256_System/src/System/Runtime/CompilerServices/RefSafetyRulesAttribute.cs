/*
 * Records an integer version for a module; AllowMultiple = false allows one instance per module,
 * and the constructor stores the value unchecked.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [Microsoft.CodeAnalysis.Embedded]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public RefSafetyRulesAttribute(int version) => this.Version = version;

        public readonly int Version;
    }
}
