// Stand-in for the ReflectionMagic library: AsDynamic() reaches an object's members, public or
// not, through reflection. Member values come back wrapped the same way, except null, primitives,
// strings and enums; a wrapper converts back to its object's type and compares by its object.
// AsDynamicType() (or an assembly's GetDynamicType(name)) reaches a type's static members the same way;
// RealObject gives back the wrapped object (the type, for static members).
using System;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace ReflectionMagic
{
    public static class PrivateReflectionUsingDynamicExtensions
    {
        public static dynamic AsDynamic(this object o)
        {
            // The object itself is always wrapped, so that an enum or a primitive reaches its own
            // methods (HasFlag, CompareTo) with the arguments' run-time types.
            return o is null or PrivateReflectionDynamicObject ? o : new PrivateReflectionDynamicObject(o);
        }

        public static dynamic AsDynamicType(this Type type)
        {
            return new PrivateReflectionDynamicObject(type);
        }

        /// <summary>The static members of the assembly's type named (public or not); its RealObject is the type.</summary>
        public static dynamic GetDynamicType(this Assembly assembly, string fullTypeName)
        {
            return assembly.GetType(fullTypeName, true).AsDynamicType();
        }
    }

    internal sealed class PrivateReflectionDynamicObject : DynamicObject
    {
        private readonly BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly object _instance;
        private readonly Type _type;

        internal PrivateReflectionDynamicObject(object instance)
        {
            _instance = instance;
            _type = instance.GetType();
        }

        private PrivateReflectionDynamicObject(Type staticType)
        {
            _type = staticType;
            Flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        }

        internal static object Wrap(object o)
        {
            if (o == null || o is string || o is PrivateReflectionDynamicObject)
            {
                return o;
            }

            var type = o.GetType();
            return type.IsPrimitive || type.IsEnum ? o : new PrivateReflectionDynamicObject(o);
        }

        private static object Unwrap(object o)
        {
            return o is PrivateReflectionDynamicObject wrapper ? wrapper._instance : o;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // The wrapped object itself (the type, for a wrapper of static members).
            if (binder.Name == "RealObject")
            {
                result = _instance ?? _type;
                return true;
            }

            for (var type = _type; type != null; type = type.BaseType)
            {
                var property = type.GetProperty(binder.Name, Flags | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    result = Wrap(property.GetValue(_instance));
                    return true;
                }

                var field = type.GetField(binder.Name, Flags | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    result = Wrap(field.GetValue(_instance));
                    return true;
                }
            }

            throw new MissingMemberException(_type.FullName, binder.Name);
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            var values = args.Select(Unwrap).ToArray();
            for (var type = _type; type != null; type = type.BaseType)
            {
                var method = type.GetMethods(Flags | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == binder.Name && !m.IsGenericMethodDefinition)
                    .FirstOrDefault(m => Accepts(m.GetParameters(), values));
                if (method != null)
                {
                    result = Wrap(method.Invoke(_instance, values));
                    return true;
                }
            }

            throw new MissingMethodException(_type.FullName, binder.Name);
        }

        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            result = _instance;
            return binder.Type.IsInstanceOfType(_instance);
        }

        public override bool TryBinaryOperation(BinaryOperationBinder binder, object arg, out object result)
        {
            switch (binder.Operation)
            {
                case ExpressionType.Equal:
                    result = Equals(_instance, Unwrap(arg));
                    return true;
                case ExpressionType.NotEqual:
                    result = !Equals(_instance, Unwrap(arg));
                    return true;
                default:
                    result = null;
                    return false;
            }
        }

        private static bool Accepts(ParameterInfo[] parameters, object[] values)
        {
            if (parameters.Length != values.Length)
            {
                return false;
            }

            for (var i = 0; i < values.Length; i++)
            {
                var type = parameters[i].ParameterType;
                if (values[i] == null ? type.IsValueType && Nullable.GetUnderlyingType(type) == null : !type.IsInstanceOfType(values[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
