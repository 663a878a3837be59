// Stand-in for the reflection polyfills: whether a method is an extension method.
using System.Reflection;
using System.Runtime.CompilerServices;

namespace AgileObjects.NetStandardPolyfills
{
    public static class MethodExtensionsPolyfill
    {
        public static bool IsExtensionMethod(this MethodInfo method) =>
            method.IsStatic && method.IsDefined(typeof(ExtensionAttribute), false);
    }
}
