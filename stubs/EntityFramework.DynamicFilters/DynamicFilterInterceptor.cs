// Stand-in for the EF6 dynamic global filters library: the interceptors that put the declared
// filters into query command trees and fill their parameters when a command runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Common.CommandTrees.ExpressionBuilder;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure.Interception;
using System.Linq;
using System.Linq.Expressions;

namespace EntityFramework.DynamicFilters
{
    internal sealed class DynamicFilterInterceptor : IDbCommandTreeInterceptor, IDbCommandInterceptor
    {
        public void TreeCreated(DbCommandTreeInterceptionContext interceptionContext)
        {
            if (interceptionContext.OriginalResult.DataSpace != DataSpace.CSpace
                || interceptionContext.Result is not DbQueryCommandTree query)
            {
                return;
            }

            var visitor = new FilterVisitor(query.MetadataWorkspace);
            var filtered = query.Query.Accept(visitor);
            if (visitor.Applied)
            {
                interceptionContext.Result = new DbQueryCommandTree(query.MetadataWorkspace, query.DataSpace, filtered,
                    true, query.UseDatabaseNullSemantics, query.DisableFilterOverProjectionSimplificationForCustomFunctions);
            }
        }

        public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
            => SetParameters(command, interceptionContext.DbContexts.FirstOrDefault());

        public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
            => SetParameters(command, interceptionContext.DbContexts.FirstOrDefault());

        public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
            => SetParameters(command, interceptionContext.DbContexts.FirstOrDefault());

        public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext) { }

        public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) { }

        public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext) { }

        private static void SetParameters(DbCommand command, DbContext context)
        {
            foreach (DbParameter parameter in command.Parameters)
            {
                var name = parameter.ParameterName.TrimStart('@', ':', '$');
                if (!name.StartsWith("DynamicFilterParam_", StringComparison.Ordinal))
                {
                    continue;
                }

                foreach (var filter in DynamicFilterExtensions.Filters.Values)
                {
                    if (name == DynamicFilterDefinition.DisabledParameterName(filter.FilterName))
                    {
                        parameter.Value = context != null && !context.IsFilterEnabled(filter.FilterName);
                        break;
                    }

                    var parameterName = filter.ParameterNames.FirstOrDefault(p => name == DynamicFilterDefinition.StoreParameterName(filter.FilterName, p));
                    if (parameterName != null)
                    {
                        var value = context != null
                            ? context.GetFilterParameterValue(filter.FilterName, parameterName)
                            : filter.DefaultValue(parameterName);
                        parameter.Value = StoreValue(value, filter.ParameterType(parameterName));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A collection parameter travels as one text of its items between commas (",1,2,"),
        /// which the tree matches against "%,item,%".
        /// </summary>
        private static object StoreValue(object value, Type declaredType)
        {
            if (IsCollection(declaredType))
            {
                var items = ((IEnumerable)value ?? Array.Empty<object>()).Cast<object>()
                    .Select(i => Convert.ToString(i, System.Globalization.CultureInfo.InvariantCulture));
                return "," + string.Join(",", items) + ",";
            }

            return value ?? DBNull.Value;
        }

        internal static bool IsCollection(Type type) => type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type);

        private sealed class FilterVisitor : DefaultExpressionVisitor
        {
            private readonly MetadataWorkspace _workspace;
            private int _bindings;

            public FilterVisitor(MetadataWorkspace workspace) => _workspace = workspace;

            public bool Applied { get; private set; }

            public override DbExpression Visit(DbScanExpression expression)
            {
                var clrType = ClrType(expression.Target.ElementType);
                if (clrType == null)
                {
                    return expression;
                }

                DbExpression result = expression;
                foreach (var filter in DynamicFilterExtensions.Filters.Values.OrderBy(f => f.FilterName, StringComparer.Ordinal))
                {
                    if (!filter.EntityType.IsAssignableFrom(clrType))
                    {
                        continue;
                    }

                    var binding = result.BindAs("DynamicFilter" + _bindings++);
                    var disabled = TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(PrimitiveTypeKind.Boolean))
                        .Parameter(DynamicFilterDefinition.DisabledParameterName(filter.FilterName));
                    var predicate = new PredicateTranslator(filter, binding.Variable).Translate();
                    result = binding.Filter(disabled.Equal(DbExpressionBuilder.True).Or(predicate));
                    Applied = true;
                }

                return result;
            }

            private Type ClrType(EntityTypeBase entityType)
            {
                try
                {
                    var objectItems = (ObjectItemCollection)_workspace.GetItemCollection(DataSpace.OSpace);
                    return objectItems.GetClrType(_workspace.GetObjectSpaceType(entityType));
                }
                catch (ArgumentException)
                {
                    return null;
                }
                catch (InvalidOperationException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Writes the filter's lambda as a canonical tree over the scanned row, its parameters
        /// as store parameters.
        /// </summary>
        private sealed class PredicateTranslator
        {
            private readonly DynamicFilterDefinition _filter;
            private readonly DbExpression _row;

            public PredicateTranslator(DynamicFilterDefinition filter, DbExpression row)
            {
                _filter = filter;
                _row = row;
            }

            public DbExpression Translate() => AsPredicate(_filter.Predicate.Body);

            private DbExpression AsPredicate(Expression expression)
            {
                var result = Visit(expression);
                return expression is BinaryExpression or UnaryExpression { NodeType: ExpressionType.Not } or MethodCallExpression
                    ? result
                    : result.Equal(DbExpressionBuilder.True);
            }

            private DbExpression Visit(Expression expression)
            {
                switch (expression)
                {
                    case BinaryExpression { NodeType: ExpressionType.AndAlso } and:
                        return AsPredicate(and.Left).And(AsPredicate(and.Right));
                    case BinaryExpression { NodeType: ExpressionType.OrElse } or:
                        return AsPredicate(or.Left).Or(AsPredicate(or.Right));
                    case BinaryExpression { NodeType: ExpressionType.Equal } equal:
                        return IsNull(equal.Right) ? Visit(equal.Left).IsNull()
                            : IsNull(equal.Left) ? Visit(equal.Right).IsNull()
                            : Visit(equal.Left).Equal(Visit(equal.Right));
                    case BinaryExpression { NodeType: ExpressionType.NotEqual } notEqual:
                        return IsNull(notEqual.Right) ? Visit(notEqual.Left).IsNull().Not()
                            : IsNull(notEqual.Left) ? Visit(notEqual.Right).IsNull().Not()
                            : Visit(notEqual.Left).NotEqual(Visit(notEqual.Right));
                    case UnaryExpression { NodeType: ExpressionType.Not } not:
                        return AsPredicate(not.Operand).Not();
                    case UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } convert:
                        return Visit(convert.Operand);
                    case MemberExpression member when member.Expression == _filter.Predicate.Parameters[0]:
                        return _row.Property(member.Member.Name);
                    case MemberExpression { Member.Name: "Value" } value when Nullable.GetUnderlyingType(value.Expression.Type) != null:
                        return Visit(value.Expression);
                    case MemberExpression { Member.Name: "HasValue" } hasValue when Nullable.GetUnderlyingType(hasValue.Expression.Type) != null:
                        return Visit(hasValue.Expression).IsNull().Not();
                    case ParameterExpression parameter:
                        return PrimitiveUsage(parameter.Type).Parameter(DynamicFilterDefinition.StoreParameterName(_filter.FilterName, parameter.Name));
                    case ConstantExpression constant:
                        return constant.Value == null
                            ? PrimitiveUsage(constant.Type).Null()
                            : DbExpressionBuilder.Constant(constant.Value);
                    case MethodCallExpression { Method.Name: "Contains" } contains:
                        var (list, item) = contains.Object != null
                            ? (contains.Object, contains.Arguments[0])
                            : (contains.Arguments[0], contains.Arguments[1]);
                        if (list is not ParameterExpression listParameter || !IsCollection(listParameter.Type))
                        {
                            break;
                        }

                        var text = PrimitiveUsage(typeof(string)).Parameter(DynamicFilterDefinition.StoreParameterName(_filter.FilterName, listParameter.Name));
                        var itemText = Visit(item).CastTo(PrimitiveUsage(typeof(string)));
                        var pattern = EdmFunctions.Concat(EdmFunctions.Concat(DbExpression.FromString("%,"), itemText), DbExpression.FromString(",%"));
                        return text.Like(pattern);
                }

                throw new NotSupportedException($"The filter '{_filter.FilterName}' uses an expression that can't be written into a query: {expression}");
            }

            private static bool IsNull(Expression expression) => expression is ConstantExpression { Value: null };

            private static TypeUsage PrimitiveUsage(Type type)
            {
                type = Nullable.GetUnderlyingType(type) ?? type;
                var kind = Type.GetTypeCode(type) switch
                {
                    TypeCode.Boolean => PrimitiveTypeKind.Boolean,
                    TypeCode.Byte => PrimitiveTypeKind.Byte,
                    TypeCode.Int16 => PrimitiveTypeKind.Int16,
                    TypeCode.Int32 => PrimitiveTypeKind.Int32,
                    TypeCode.Int64 => PrimitiveTypeKind.Int64,
                    TypeCode.Decimal => PrimitiveTypeKind.Decimal,
                    TypeCode.Double => PrimitiveTypeKind.Double,
                    TypeCode.DateTime => PrimitiveTypeKind.DateTime,
                    TypeCode.String => PrimitiveTypeKind.String,
                    _ when type == typeof(Guid) => PrimitiveTypeKind.Guid,
                    _ => throw new NotSupportedException($"Filter parameters of type {type} are not supported."),
                };
                return TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(kind));
            }
        }
    }
}
