/*
 * Reflection helpers that classify CLR types and find extension methods declared through
 * ExtensionMethodAttribute. The public entry gathers a type's public interfaces, its base chain
 * and the type itself. The private overload then checks that the attribute type can be loaded, and
 * only after that does a local function read each type's attributes and match methods through
 * IsPlatformExtensionMethod. If that check fails, the lookup yields an empty sequence. The other
 * helpers stand alone, and each answers one question about a Type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UiPath.Platform.Attributes;

namespace UiPath.LanguageModel.Workflow.Extensions;

internal static class TypeExtensions
{
    internal static IEnumerable<MethodInfo> GetPlatformExtensionMethods(this Type type)
    {
        return (GetPlatformExtensionMethods(type.GetInterfacesAndBaseTypes().Concat(new[] { type })));
    }

    private static IEnumerable<Type> GetInterfacesAndBaseTypes(this Type type, bool isPublic = true)
    {
        var allInterface = type.GetInterfaces().Where(i => i.IsPublic == isPublic);
        var allBaseType = new List<Type>();
        for (var baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
        {
            allBaseType.Add(baseType);
        }

        return allInterface.Concat(allBaseType);
    }

    /// <summary>
    /// This method avoids a MissingMethodException in orchestrator when ExtensionMethodAttribute isn't defined
    /// Explanation: Inlining happens as part of the JIT compilation process.
    /// As such, a method can only be inlined if the method and all its more deeply inlined methods are available
    /// at JIT time. Inserting the `NoInlining` attribute will buy some time, because JIT compilation will only take place when IsExtensionMethodAttributeDefined is called.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static IEnumerable<MethodInfo> GetPlatformExtensionMethods(IEnumerable<Type> allTypes)
    {
        if (!IsExtensionMethodAttributeDefined())
        {
            return Enumerable.Empty<MethodInfo>();
        }

        return GetPlatformExtensionMethodsInternal(allTypes);

        List<MethodInfo> GetPlatformExtensionMethodsInternal(IEnumerable<Type> allTypes)
        {
            var result = new List<MethodInfo>();

            foreach (var type in allTypes)
            {
                var attributes = type.GetCustomAttributes(typeof(ExtensionMethodAttribute), true);

                if (attributes.Length == 0)
                    continue;

                // For each attribute, this searches the public methods of attr.Type for one named
                // attr.Signature that IsPlatformExtensionMethod accepts and whose single parameter
                // accepts the current hierarchy type. Because of the && order, First() runs only
                // after the one-parameter check. Attributes with no match are dropped.
                var methodsToSupport = attributes
                    .Cast<ExtensionMethodAttribute>()
                    .Select(attr => attr.Type.GetMethods()
                        .Where(m => m.Name == attr.Signature)
                        .FirstOrDefault(m => IsPlatformExtensionMethod(m) && m.GetParameters().First().ParameterType.IsAssignableFrom(type)))
                    .Where(m => m != null)
                    .Select(m => m);

                result.AddRange(methodsToSupport);
            }

            return result;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsExtensionMethodAttributeDefined()
    {
        try
        {
            // Touching typeof(ExtensionMethodAttribute) inside a separate non-inlined method makes
            // a failed type load show up here as an exception, which the catch turns into false.
            IsPlatformExtensionMethodAttributeFound();
            return true;
        }
        catch
        {
            return false;
        }
    }

    internal static bool IsPlatformExtensionMethod(MethodInfo method)
    {
        // A method qualifies only with exactly one parameter and the Extension marker; for
        // example, F(this Foo f) passes, but F(this Foo f, int n) does not.
        if (method.GetParameters().Length != 1)
        {
            return false;
        }

        if (method.GetCustomAttribute(typeof(System.Runtime.CompilerServices.ExtensionAttribute)) == null)
        {
            return false;
        }

        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void IsPlatformExtensionMethodAttributeFound()
    {
        _ = typeof(ExtensionMethodAttribute).FullName;
    }

    public static bool IsInstantiable(this Type type)
    {
        // Interfaces and abstract classes fail here, as do types without a public parameterless
        // constructor.
        if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
        {
            return false;
        }

        try
        {
            // This really runs the constructor and discards the instance, so any side effects of
            // the constructor happen during the check.
            Activator.CreateInstance(type);
        }
        catch (Exception)
        {
            // if the type constructor requires other types
            return false;
        }

        return true;
    }

    public static bool IsSerializableValueType(this Type propType)
    {
        if (propType.IsValueType)
        {
            var attributes = Attribute.GetCustomAttributes(propType, true);
            return attributes.Where(attr => attr is TypeConverterAttribute).Any();
        }
        return false;
    }

    public static bool HasTypeConverter(this Type propType, out System.ComponentModel.TypeConverter converter)
    {
        converter = null;
        try
        {
            // A true result only means GetConverter did not throw; the converter may be the base
            // TypeConverter, which has no specific conversions.
            converter = System.ComponentModel.TypeDescriptor.GetConverter(propType);
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    public static Type GetEnumerableNestedType(this Type enumerableType)
    {
        // Any generic type with exactly one argument yields that argument, so List<int> and
        // Nullable<int> both give int. Dictionary<string,int> has two arguments and falls through
        // to object, while int[] gives int.
        if (enumerableType.IsGenericType)
        {
            if (enumerableType.GetGenericArguments().Length == 1)
            {
                return enumerableType.GetGenericArguments()[0];
            }
        }

        if (enumerableType.IsArray)
        {
            return enumerableType.GetElementType();
        }

        return typeof(object);
    }

    public static bool IsEnumerableNonString(this Type type)
    {
        return type != typeof(string) && type.IsAssignableTo(typeof(System.Collections.IEnumerable));
    }

    public static bool IsStringifiable(this Type type)
    {
        // decimal is not primitive, so it returns false here, as do Guid and DateTimeOffset.
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime);
    }

    private static string[] _jitLocations = new[] { ".local", ".customtypes" };
    public static bool IsJitType(this Type type)
    {
        // A case-sensitive substring test on the assembly's file path: a path containing either
        // marker counts.
        return _jitLocations.Any(type.Assembly.Location.Contains);
    }
}
