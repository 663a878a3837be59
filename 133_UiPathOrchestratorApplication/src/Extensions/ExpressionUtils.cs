/*
 * Joins two predicate expression trees into a single lambda over one set of parameters. Compose
 * uses ParameterRebinder to rewrite the second lambda's parameters into the first's, then merges
 * both bodies under the first lambda's parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace UiPath.Orchestrator.Application.Extensions
{
    public static class ExpressionUtils
    {
        public static Expression<T> Compose<T>(
            this Expression<T> first,
            Expression<T> second,
            Func<Expression, Expression, Expression> merge)
        {
            // Extract parameter mapping
            var map = first.Parameters
                .Select((f, i) => new { f, s = second.Parameters[i] })
                .ToDictionary(p => p.s, p => p.f);

            // Replace parameters in second expression body
            var secondBody = ParameterRebinder.ReplaceParameters(map, second.Body);

            // Compose lambda function
            return Expression.Lambda<T>(merge(first.Body, secondBody), first.Parameters);
        }

        public static Expression<Func<T, bool>> And<T>(
            this Expression<Func<T, bool>> first,
            Expression<Func<T, bool>> second)
        {
            // Compose expressions
            return first.Compose(second, Expression.And);
        }

        public static Expression<Func<T, bool>> Or<T>(
            this Expression<Func<T, bool>> first,
            Expression<Func<T, bool>> second)
        {
            // Compose expressions
            return first.Compose(second, Expression.Or);
        }
    }

    internal class ParameterRebinder : ExpressionVisitor
    {
        private readonly Dictionary<ParameterExpression, ParameterExpression> _map;

        public ParameterRebinder(Dictionary<ParameterExpression, ParameterExpression> map)
        {
            // Set map
            _map = map ?? new Dictionary<ParameterExpression, ParameterExpression>();
        }

        public static Expression ReplaceParameters(Dictionary<ParameterExpression, ParameterExpression> map, Expression exp)
        {
            // Replace in expression
            return new ParameterRebinder(map).Visit(exp);
        }

        protected override Expression VisitParameter(ParameterExpression p)
        {
            // Replace parameter
            if (_map.TryGetValue(p, out var replacement))
            {
                // Parameters that are not in the map, such as those of nested lambdas, pass
                // through as they are.
                p = replacement;
            }

            // Fallthrough
            return base.VisitParameter(p);
        }
    }
}
