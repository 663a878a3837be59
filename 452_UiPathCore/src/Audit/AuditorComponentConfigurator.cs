/*
 * Collects the audit settings for one component through a fluent builder, where every setter
 * returns the same instance so that calls can be chained. It records which entity type and
 * property chain supply the display name, which type and numeric property supply the primary
 * entity id, and which relationship properties to include for each entity type. Each included
 * relationship gets its own type configurator, which can be set up by a caller-supplied callback.
 * Readers then query the stored properties and call GetIncludedRelationships to see the
 * relationships registered for a type.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using UiPath.Core.Audit.Interfaces;
using UiPath.Core.Helpers;

namespace UiPath.Core.Audit
{
    public class AuditorComponentConfigurator : IAuditorComponentConfigurator, IAuditorComponentConfigurationBuilder
	{
        /// <summary>
        /// Maps an owning entity type to its included relationship properties, and maps each of
        /// those properties to the configurator of the related type. The inner dictionary is
        /// created when the first relationship for that owner type is included.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<PropertyInfo, IAuditorTypeConfigurator>> _includedRelationships = new Dictionary<Type, Dictionary<PropertyInfo, IAuditorTypeConfigurator>>();
        
        public IEnumerable<PropertyInfo> DisplayNamePropertiesInfo { get; private set; }
        public Type DisplayNameEntityType { get; private set; }

        public PropertyInfo PrimaryEntityIdPropertyInfo { get; private set; }
        public Type PrimaryEntityType { get; private set; }


        /// <summary>
        /// Returns null, not an empty dictionary, for a type with no included relationships. A
        /// non-null result is the live inner dictionary.
        /// </summary>
        public Dictionary<PropertyInfo, IAuditorTypeConfigurator> GetIncludedRelationships(Type entityType)
        {
            return _includedRelationships.TryGetValue(entityType, out var relationships) ? relationships : null;
        }

        /// <summary>
        /// Overwrites any earlier display-name setting, so only the last call takes effect.
        /// </summary>
        public IAuditorComponentConfigurationBuilder SetDisplayName<TEntity>(Expression<Func<TEntity, object>> displayNameExpression)
        {
            DisplayNameEntityType = typeof (TEntity);
            DisplayNamePropertiesInfo = ReflectionHelpers.GetChainedPropertiesInfo(displayNameExpression);

            return this;
        }

        public IAuditorComponentConfigurationBuilder SetEntityId<TEntity>(Expression<Func<TEntity, long>> entityIdExpression)
        {

            PrimaryEntityType = typeof (TEntity);
            // The id property is found by the name taken from the expression. Type.GetProperty
            // returns null when TEntity has no public property with that name, and the null is
            // stored without any check.
            PrimaryEntityIdPropertyInfo = PrimaryEntityType.GetProperty(ExpressionHelpers.GetPropertyName(entityIdExpression));

            return this;
        }

        public IAuditorComponentConfigurationBuilder SetEntityId<TEntity>(Expression<Func<TEntity, int>> entityIdExpression)
        {

            PrimaryEntityType = typeof(TEntity);
            PrimaryEntityIdPropertyInfo = PrimaryEntityType.GetProperty(ExpressionHelpers.GetPropertyName(entityIdExpression));

            return this;
        }

        /// <summary>
        /// The display name is set before the id, and both use the same TEntity, so
        /// DisplayNameEntityType and PrimaryEntityType end up equal.
        /// </summary>
        public IAuditorComponentConfigurationBuilder SetPrimaryEntity<TEntity>(Expression<Func<TEntity, long>> entityIdExpression, Expression<Func<TEntity, object>> displayNameExpression)
        {
            SetDisplayName(displayNameExpression);
            SetEntityId(entityIdExpression);

            return this;
        }

        public IAuditorComponentConfigurationBuilder SetPrimaryEntity<TEntity>(Expression<Func<TEntity, int>> entityIdExpression, Expression<Func<TEntity, object>> displayNameExpression)
        {
            SetDisplayName(displayNameExpression);
            SetEntityId(entityIdExpression);

            return this;
        }

        public IAuditorComponentConfigurationBuilder IncludeRelationship<TEntity, TRelation>(Expression<Func<TEntity, TRelation>> exp, Func<IAuditorTypeConfigurationBuilder<TRelation>, IAuditorTypeConfigurationBuilder<TRelation>> configurator = null) where TRelation : class
        {
            var propertyName = ExpressionHelpers.GetPropertyName(exp);
            return IncludeRelationship<TEntity, TRelation>(propertyName, configurator);
        }

        /// <summary>
        /// Keyed by the collection property, but the configurator is built for the element type
        /// TRelation, not for the collection type.
        /// </summary>
        public IAuditorComponentConfigurationBuilder IncludeRelationship<TEntity, TRelation>(Expression<Func<TEntity, ICollection<TRelation>>> exp, Func<IAuditorTypeConfigurationBuilder<TRelation>, IAuditorTypeConfigurationBuilder<TRelation>> configurator = null) where TRelation : class
        {
            var propertyName = ExpressionHelpers.GetPropertyName(exp);
            return IncludeRelationship<TEntity, TRelation>(propertyName, configurator);
        }

        private IAuditorComponentConfigurationBuilder IncludeRelationship<TEntity, TRelation> (string propertyName, Func<IAuditorTypeConfigurationBuilder<TRelation>, IAuditorTypeConfigurationBuilder<TRelation>> configurator) where TRelation : class
        {
            var entityType = typeof (TEntity);
            // Only public properties declared on or inherited by TEntity are found. Anything else
            // comes back null and triggers the exception below.
            var propertyInfo = entityType.GetProperty(propertyName);

            if (propertyInfo == null)
            {
                throw new Exception("Cannot include specified relationship");
            }

            var configurator1 = new AuditorTypeConfigurator<TRelation>();
            if (configurator != null)
            {
                // The callback's return value is ignored, so the callback has to configure the
                // instance it is given rather than return a different one.
                configurator.Invoke(configurator1);
            }

            if (_includedRelationships.TryGetValue(entityType, out Dictionary<PropertyInfo, IAuditorTypeConfigurator> value))
            {
                // Dictionary.Add throws if this property was already included for the same owner
                // type, so each relationship can be registered only once.
                value.Add(propertyInfo, configurator1);
            }
            else
            {
                _includedRelationships.Add(entityType, new Dictionary<PropertyInfo, IAuditorTypeConfigurator>
                {
                    {
                        propertyInfo,
                        configurator1
                    }
                });
            }

            return this;
        }
	}
}
