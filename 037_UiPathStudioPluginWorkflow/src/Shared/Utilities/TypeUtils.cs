/*
 * Collects a type together with every type reachable through its generic arguments, implemented
 * interfaces and base-type chain into one set. The shared set also serves as the visited list.
 * Each type is therefore walked once, and self-referencing types, such as a class implementing
 * IComparable of itself, do not recurse forever.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Shared.Utilities
{
    public class TypeUtils
    {
        public static HashSet<Type> GetUsedTypes(Type type)
        {
            var allTypes = new HashSet<Type>();
            GetUsedTypesRecursive(allTypes, type);
            return allTypes;
        }

        private static void GetUsedTypesRecursive(ICollection<Type> allTypes, Type type)
        {
            if (type == null || allTypes.Contains(type))
            {
                return;
            }

            allTypes.Add(type);

            // Primitives and string are recorded but not expanded, which keeps their many
            // interfaces out of the result. For example, List<int> yields List<int>, int, the
            // list's interfaces and object, but not int's interfaces.
            if (type.IsPrimitive || type == typeof(string))
            {
                return;
            }

            foreach (var argumentType in type.GenericTypeArguments)
            {
                GetUsedTypesRecursive(allTypes, argumentType);
            }

            foreach (var interfaceType in type.GetInterfaces())
            {
                GetUsedTypesRecursive(allTypes, interfaceType);
            }

            GetUsedTypesRecursive(allTypes, type.BaseType);
        }
    }
}
