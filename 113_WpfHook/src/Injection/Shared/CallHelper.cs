/*
 * Finds a public method among the assemblies already loaded in the current AppDomain, matching the
 * assembly by file location and then the type and method by name. It also checks that the method's
 * first parameter has a required type. Each failed step throws its own InjectWithControlException
 * subclass. The array helpers add or remove one leading argument, so a caller can pass an extra
 * value as the first parameter and strip it again. GetMethodSignature formats a method as readable
 * text.
 */
using System;
using System.Reflection;

namespace Injection.Shared
{
    internal static class CallHelper
    {
        /// <summary>
        /// The checks run in a fixed order: assembly, then type, then method, then first parameter.
        /// The first check that fails throws, with the name it was looking for as the message.
        /// typeName must include the namespace for Assembly.GetType to find it.
        /// Type.GetMethod(string) sees only public methods, and it throws AmbiguousMatchException
        /// when the name is overloaded.
        /// </summary>
        public static MethodInfo GetMethod(string assemblyPath, string typeName, string methodName, string firstArgTypeFullName)
        {
            var ass = AppDomain.CurrentDomain.GetAssemblies();
            Assembly _ass = null;
            // The path match ignores case, and the first match wins if the same location appears
            // more than once; a dynamic assembly has no location (reading it throws), so it is passed over.
            foreach(var a in ass)
                if (!a.IsDynamic && a.Location.ToLower() == assemblyPath.ToLower())
                {
                    _ass = a;
                    break;
                }
            if (_ass == null)
                throw new CannotFindAssemblyException(assemblyPath);
            
            var type = _ass.GetType(typeName);
            if (type == null)
                throw new CannotFindTypeException(typeName);

            var method = type.GetMethod(methodName);

            if (method == null)
                throw new CannotFindMethodException(methodName);

            if (!FirstArgumentIsOfType(method, firstArgTypeFullName))
                throw new InvalidFirstArgumentException(firstArgTypeFullName);
            
            return method;
        }

        /// <summary>
        /// Always returns a new array with firstArgument at index 0. For example, [a, b] with x
        /// gives [x, a, b]. A null or empty list gives [x].
        /// </summary>
        public static object[] PrependArgumentToArgumentsList(object[] argumentList, object firstArgument)
        {
            if (argumentList == null || argumentList.Length == 0)
                return new object[] { firstArgument };

            var ret = new object[argumentList.Length + 1];
            ret[0] = firstArgument;
            Array.Copy(argumentList, 0, ret, 1, argumentList.Length);

            return ret;
        }

        /// <summary>
        /// Reverses PrependArgumentToArgumentsList, so [x, a, b] gives [a, b]. A one-element list
        /// gives an empty array, while a null or empty list gives null.
        /// </summary>
        public static object[] RemoveFirstArgumentFromArgumentsList(object[] argumentList)
        {
            if (argumentList == null || argumentList.Length == 0)
                return null;

            var ret = new object[argumentList.Length - 1];
            Array.Copy(argumentList, 1, ret, 0, argumentList.Length - 1);
            return ret;
        }

        /// <summary>
        /// A method with no parameters yields false. The type name is compared against
        /// ParameterType.FullName exactly, including case.
        /// </summary>
        public static bool FirstArgumentIsOfType(MethodInfo method, string typeFullName)
        {
            var paramterInfos = method.GetParameters();
            return 1 <= paramterInfos.Length && paramterInfos[0].ParameterType.FullName == typeFullName;
        }

        /// <summary>
        /// Uses short type names, so a method Foo(string s, int n) gives "Foo(String s, Int32 n)".
        /// A null method gives an empty string.
        /// </summary>
        public static string GetMethodSignature(MethodInfo method)
        {
            
            if (method == null)
                return "";
            var parameterInfos = method.GetParameters();
            var parameterSigs = "";
            foreach (var parameterInfo in parameterInfos)
            {
                if (parameterSigs != "")
                    parameterSigs += ", ";
                parameterSigs += parameterInfo.ParameterType.Name + " " + parameterInfo.Name;
            }
            return method.Name + "(" + parameterSigs + ")";
        }
    }
}
