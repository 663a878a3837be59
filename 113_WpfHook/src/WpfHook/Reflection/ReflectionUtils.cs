using System;
using System.Reflection;

namespace WpfHook.Reflection
{
    static class ReflectionUtils
    {
        /// <summary>
        /// The method of that name with the given visibility, instance or static, declared on the
        /// type or inherited; null when there is none.
        /// </summary>
        public static MethodInfo GetMethod(Type type, BindingFlags visibility, string name)
        {
            return type.GetMethod(name, visibility | BindingFlags.Instance | BindingFlags.Static);
        }
    }
}
