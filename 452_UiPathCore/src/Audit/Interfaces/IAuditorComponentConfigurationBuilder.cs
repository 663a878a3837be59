/*
 * Fluent builder contract for per-component audit settings. Each method returns the builder so
 * calls chain. Entity members are passed as expression trees rather than compiled delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace UiPath.Core.Audit.Interfaces
{
    public interface IAuditorComponentConfigurationBuilder
    {
        IAuditorComponentConfigurationBuilder SetDisplayName<TEntity>(Expression<Func<TEntity, object>> displayNameExpression);

        /// <summary>
        /// Paired overloads accept entity ids typed as long or int; SetEntityId has the same
        /// pairing.
        /// </summary>
        IAuditorComponentConfigurationBuilder SetPrimaryEntity<TEntity>(
            Expression<Func<TEntity, long>> entityIdExpression,
            Expression<Func<TEntity, object>> displayNameExpression);
        
        IAuditorComponentConfigurationBuilder SetPrimaryEntity<TEntity>(
            Expression<Func<TEntity, int>> entityIdExpression,
            Expression<Func<TEntity, object>> displayNameExpression);

        IAuditorComponentConfigurationBuilder SetEntityId<TEntity>(Expression<Func<TEntity, long>> entityIdExpression);
        
        IAuditorComponentConfigurationBuilder SetEntityId<TEntity>(Expression<Func<TEntity, int>> entityIdExpression);

        /// <summary>
        /// One overload takes a single related object and the other takes a collection. The
        /// optional configurator receives and returns a type builder for the related type.
        /// </summary>
        IAuditorComponentConfigurationBuilder IncludeRelationship<TEntity, TRelation>(
            Expression<Func<TEntity, TRelation>> exp,
            Func<IAuditorTypeConfigurationBuilder<TRelation>, IAuditorTypeConfigurationBuilder<TRelation>>
                configurator = null)
            where TRelation : class;

        IAuditorComponentConfigurationBuilder IncludeRelationship<TEntity, TRelation>(
            Expression<Func<TEntity, ICollection<TRelation>>> exp,
            Func<IAuditorTypeConfigurationBuilder<TRelation>, IAuditorTypeConfigurationBuilder<TRelation>>
                configurator = null)
            where TRelation : class;
    }
}
