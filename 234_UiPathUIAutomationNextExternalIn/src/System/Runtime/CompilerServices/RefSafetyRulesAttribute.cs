/*
 * Declares an attribute that can be applied once to a module, is not inherited, and stores the
 * integer its constructor receives.
 */
#pragma warning disable

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;

        public RefSafetyRulesAttribute(int r)
        {
            this.Version = r;
        }
    }
}
