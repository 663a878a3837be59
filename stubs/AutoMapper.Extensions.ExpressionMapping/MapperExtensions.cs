// Stand-in for AutoMapper's expression-mapping extension (not served here): rewrites a lambda
// written over a source type onto the destination type that the wanted delegate names; a member is
// replaced by what the mapper's configured map gives it from the other type (its MapFrom
// expression or source member), else by the member of the same name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace AutoMapper.Extensions.ExpressionMapping
{
    public static class MapperExtensions
    {
        public static TDestDelegate MapExpression<TDestDelegate>(this IMapper mapper, LambdaExpression expression)
            where TDestDelegate : LambdaExpression
        {
            if (expression == null)
            {
                return null;
            }

            var sourceTypes = typeof(Func<,>).IsAssignableFrom(expression.Type) ? expression.Type.GetGenericArguments() : expression.Type.GetGenericArguments();
            var destTypes = typeof(TDestDelegate).GetGenericArguments()[0].GetGenericArguments();
            var map = new Dictionary<Type, Type>();
            for (var i = 0; i < Math.Min(sourceTypes.Length, destTypes.Length); i++)
            {
                Collect(sourceTypes[i], destTypes[i], map);
            }

            return (TDestDelegate)new TypeReplacer(map, mapper.ConfigurationProvider).Visit(expression);
        }

        private static void Collect(Type source, Type dest, Dictionary<Type, Type> map)
        {
            if (source == dest)
            {
                return;
            }

            if (source.IsGenericType && dest.IsGenericType && source.GetGenericTypeDefinition() == dest.GetGenericTypeDefinition())
            {
                var s = source.GetGenericArguments();
                var d = dest.GetGenericArguments();
                for (var i = 0; i < s.Length; i++)
                {
                    Collect(s[i], d[i], map);
                }

                return;
            }

            map[source] = dest;
        }

        private sealed class TypeReplacer : ExpressionVisitor
        {
            private readonly Dictionary<Type, Type> _map;
            private readonly IConfigurationProvider _configuration;
            private readonly Dictionary<ParameterExpression, ParameterExpression> _parameters = new();

            public TypeReplacer(Dictionary<Type, Type> map, IConfigurationProvider configuration)
            {
                _map = map;
                _configuration = configuration;
            }

            private Type Replace(Type type)
            {
                if (_map.TryGetValue(type, out var mapped))
                {
                    return mapped;
                }

                if (type.IsGenericType)
                {
                    var args = type.GetGenericArguments().Select(Replace).ToArray();
                    return type.GetGenericTypeDefinition().MakeGenericType(args);
                }

                return type;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                if (!_parameters.TryGetValue(node, out var replaced))
                {
                    var type = Replace(node.Type);
                    replaced = type == node.Type ? node : Expression.Parameter(type, node.Name);
                    _parameters[node] = replaced;
                }

                return replaced;
            }

            protected override Expression VisitLambda<T>(Expression<T> node)
            {
                var parameters = node.Parameters.Select(p => (ParameterExpression)VisitParameter(p)).ToArray();
                var body = Visit(node.Body);
                return Expression.Lambda(Replace(node.Type), body, parameters);
            }

            protected override Expression VisitMember(MemberExpression node)
            {
                var inner = Visit(node.Expression);
                if (inner == null || inner.Type == node.Expression.Type)
                {
                    return node.Update(inner);
                }

                var propertyMap = AutoMapper.Internal.InternalApi.Internal(_configuration)
                    .FindTypeMapFor(inner.Type, node.Member.DeclaringType)?.PropertyMaps
                    .FirstOrDefault(x => x.DestinationName == node.Member.Name);
                if (propertyMap?.CustomMapExpression is LambdaExpression mapFrom)
                {
                    return new ParameterReplacer(mapFrom.Parameters[0], inner).Visit(mapFrom.Body);
                }

                if (propertyMap?.SourceMember != null)
                {
                    return Expression.MakeMemberAccess(inner, propertyMap.SourceMember);
                }

                var member = inner.Type.GetMember(node.Member.Name, MemberTypes.Property | MemberTypes.Field, BindingFlags.Public | BindingFlags.Instance).FirstOrDefault()
                    ?? throw new InvalidOperationException($"{inner.Type.Name} has no member {node.Member.Name} to map {node.Member.DeclaringType?.Name}.{node.Member.Name} onto.");
                return Expression.MakeMemberAccess(inner, member);
            }

            protected override Expression VisitMethodCall(MethodCallExpression node)
            {
                var instance = Visit(node.Object);
                var arguments = node.Arguments.Select(Visit).ToArray();
                var method = node.Method;
                if (method.IsGenericMethod)
                {
                    method = method.GetGenericMethodDefinition().MakeGenericMethod(method.GetGenericArguments().Select(Replace).ToArray());
                }

                return Expression.Call(instance, method, arguments.Select(Unquote));
            }

            protected override Expression VisitUnary(UnaryExpression node)
            {
                var operand = Visit(node.Operand);
                if (node.NodeType == ExpressionType.Quote)
                {
                    return Expression.Quote(operand);
                }

                return Expression.MakeUnary(node.NodeType, operand, Replace(node.Type), node.Method);
            }

            private static Expression Unquote(Expression e) => e;
        }

        private sealed class ParameterReplacer : ExpressionVisitor
        {
            private readonly ParameterExpression _parameter;
            private readonly Expression _replacement;

            public ParameterReplacer(ParameterExpression parameter, Expression replacement)
            {
                _parameter = parameter;
                _replacement = replacement;
            }

            protected override Expression VisitParameter(ParameterExpression node) => node == _parameter ? _replacement : node;
        }
    }
}
