/*
 * Turns a query-building delegate written against an untyped IQueryable into an expression tree
 * over IQueryable<Package>. The delegate is run once over an empty placeholder queryable of T, and
 * the expression it builds is captured. The visitor then swaps the placeholder constant for a
 * lambda parameter. AutoMapper's expression mapping finally retargets that lambda from T to
 * Package, once for the list query and once for the optional count query.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using AutoMapper;
using AutoMapper.Extensions.ExpressionMapping;

namespace UiPath.Orchestrator.Packages.NuGet.Model.Filtering
{
    public class PackageQueryFilterFactory : IPackageQueryFilterFactory
    {
        private readonly IMapper _mapper;

        public PackageQueryFilterFactory(IMapper mapper)
        {
            _mapper = mapper;
        }

        /// <summary>
        /// The count transform is optional; when it is null, CountExpression on the result is null
        /// as well.
        /// </summary>
        public PackageQueryFilter Create<T>(Func<IQueryable, IQueryable> queryTransform, Func<IQueryable, IQueryable> countTransform = null)
        {
            var queryExpression = GetExpression<T>(queryTransform);
            var countExpression = countTransform is null ? null : GetExpression<T>(countTransform);

            return new PackageQueryFilter
            {
                ListExpression = MapExpression(queryExpression),
                CountExpression = MapExpression(countExpression)
            };
        }

        private static Expression<Func<IQueryable<T>, IQueryable<T>>> GetExpression<T>(Func<IQueryable, IQueryable> transform)
        {
            // The empty queryable is only a marker: the transform builds its query over it, and
            // the visitor later finds it by reference.
            var mockSource = Enumerable.Empty<T>().AsQueryable();

            // The cast needs the transform to return an IQueryable<T>; a transform that projects
            // to another element type throws InvalidCastException here.
            var mockOutput = (IQueryable<T>) transform(mockSource);

            var sourceParameter = Expression.Parameter(typeof(IQueryable<T>), "source");

            // For example, q => ((IQueryable<T>)q).Where(p => p.Flag) becomes source =>
            // source.Where(p => p.Flag), with no trace of the placeholder left.
            return Expression
                .Lambda<Func<IQueryable<T>, IQueryable<T>>>(
                    new ConstantReplacerVisitor(mockSource, sourceParameter).Visit(mockOutput.Expression),
                    sourceParameter);
        }

        private Expression<Func<IQueryable<Package>, IQueryable<Package>>> MapExpression<T>(Expression<Func<IQueryable<T>, IQueryable<T>>> expression)
        {
            // Mapping needs an AutoMapper configuration from T to Package; a null expression
            // passes through as null.
            return expression is null ? null : _mapper.MapExpression<Expression<Func<IQueryable<Package>, IQueryable<Package>>>>(expression);
        }

        private class ConstantReplacerVisitor : ExpressionVisitor
        {
            private readonly Expression _replacement;
            private readonly object _constant;

            public ConstantReplacerVisitor(object constant, Expression replacement)
            {
                _constant = constant;
                _replacement = replacement;
            }

            protected override Expression VisitConstant(ConstantExpression node)
            {
                // Values are compared by reference, so only the placeholder instance is replaced
                // and constants captured by the query stay as they are.
                return node.Value == _constant ? _replacement : node;
            }
        }
    }
}
