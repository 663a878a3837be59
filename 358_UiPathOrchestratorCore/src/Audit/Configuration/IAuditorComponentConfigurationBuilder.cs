/*
 * Describes, through chained calls that each return the builder, which entities an audited
 * component covers and how each is identified and named in its entries. Entities and their members
 * are chosen by expression trees rather than by strings. Related entities, whether single or
 * collections, are configured through a nested per-type builder passed in as a delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Audit.Configuration
{
    public interface IAuditorComponentConfigurationBuilder
    {
        IAuditorComponentConfigurationBuilder SetParentComponentToReport(AuditComponent auditComponent);

        IAuditorComponentConfigurationBuilder SetDisplayName<TEntity>(Expression<Func<TEntity, object>> displayNameExpression) where TEntity : class;

        /// <summary>
        /// The long and int overloads let either key type be selected without a conversion inside
        /// the expression.
        /// </summary>
        IAuditorComponentConfigurationBuilder SetPrimaryEntity<TEntity>(Expression<Func<TEntity, long>> entityIdExpression, Expression<Func<TEntity, object>> displayNameExpression) where TEntity : class;

        IAuditorComponentConfigurationBuilder SetPrimaryEntity<TEntity>(Expression<Func<TEntity, int>> entityIdExpression, Expression<Func<TEntity, object>> displayNameExpression) where TEntity : class;

        /// <summary>
        /// params allows several excluded types to be passed for one action.
        /// </summary>
        IAuditorComponentConfigurationBuilder SetExcludedTypes(AuditAction action, params Type[] excluded);

        IAuditorComponentConfigurationBuilder SetEntityId<TEntity>(Expression<Func<TEntity, long>> entityIdExpression);

        IAuditorComponentConfigurationBuilder SetEntityId<TEntity>(Expression<Func<TEntity, int>> entityIdExpression);

        /// <summary>
        /// The configurator receives the nested builder and returns it, so its calls can be
        /// chained; the second overload takes a collection navigation instead of a single one.
        /// </summary>
        IAuditorComponentConfigurationBuilder IncludeRelationship<TEntity, TRelation>(Expression<Func<TEntity, TRelation>> exp, Func<IAuditorTypeConfigurationBuilder<TRelation>, IAuditorTypeConfigurationBuilder<TRelation>> configurator) where TRelation : class;

        IAuditorComponentConfigurationBuilder IncludeRelationship<TEntity, TRelation>(Expression<Func<TEntity, ICollection<TRelation>>> exp, Func<IAuditorTypeConfigurationBuilder<TRelation>, IAuditorTypeConfigurationBuilder<TRelation>> configurator) where TRelation : class;
    }
}
