/*
 * Fluent builder that records audit settings for one component. It stores which entity type
 * supplies the audited id and which supplies the display name, which parent component to report,
 * and which entity types to skip for each action. It also stores which navigation properties of
 * each entity type are audited, each with its own type configurator. Every Set and Include method
 * changes this instance and returns it, so calls can be chained. The Get methods and the publicly
 * readable properties then expose the collected settings to the audit code.
 */
using System; 
using System.Collections.Generic; 
using System.Linq; 
using System.Linq.Expressions; 
using System.Reflection; 
using UiPath.Orchestrator.Core.Exceptions; 
using UiPath.Orchestrator.Core.Helpers; 
using UiPath.Orchestrator.DataContracts; 
using UiPath.Orchestrator.Resources; 
using UiPath.Orchestrator.Resources.Enums; 

namespace UiPath.Orchestrator.Core.Audit.Configuration
{
    public class AuditorComponentConfigurator : IAuditorComponentConfigurator, IAuditorComponentConfigurationBuilder
    { 
        public AuditComponent? ParentComponentToReport { get; private set; }

        public IEnumerable<PropertyInfo> DisplayNamePropertiesInfo { get; private set; }

        public Type DisplayNameEntityType { get; private set; }

        public PropertyInfo PrimaryEntityIdPropertyInfo { get; private set; }

        public Type PrimaryEntityType { get; private set; }

        public IAuditorComponentConfigurationBuilder SetParentComponentToReport(AuditComponent auditComponent)
        {
            ParentComponentToReport = auditComponent;
            return this;
        }

        /// <summary>
        /// Returns null, not an empty dictionary, when nothing was included for the type. The
        /// lookup uses the exact Type key, so a derived type does not match relationships
        /// registered for its base.
        /// </summary>
        public Dictionary<PropertyInfo, IAuditorTypeConfigurator> GetIncludedRelationships(Type entityType)
        {
            if (!_includedRelationships.TryGetValue(entityType, out var includedRelationships))
            {
                return null;
            }

            return includedRelationships;
        }
        
        public IAuditorComponentConfigurationBuilder SetExcludedTypes(AuditAction action, params Type[] excluded)
        {
            // An empty list is ignored, so it cannot clear earlier exclusions for the action. A
            // non-empty list replaces the previous one instead of adding to it:
            // SetExcludedTypes(action, A) followed by SetExcludedTypes(action, B) leaves only B.
            if (excluded.Any())
            {
                if (!_excludedTypesForActions.ContainsKey(action))
                {
                    _excludedTypesForActions.Add(action, excluded.ToList());
                }
                else
                {
                    _excludedTypesForActions[action] = excluded.ToList();
                }
            }

            return this;
        }

        public IEnumerable<Type> GetExcludedTypesForAction(AuditAction action)
        {
            // Actions that were never configured yield an empty sequence, never null, so callers
            // can enumerate without checking.
            if (!_excludedTypesForActions.TryGetValue(action, out var excludedTypes))
            {
                return Enumerable.Empty<Type>();
            }

            return excludedTypes;
        }

        public IAuditorComponentConfigurationBuilder SetDisplayName<TEntity>(Expression<Func<TEntity, object>> displayNameExpression)
            where TEntity : class
        {
            // The display-name entity type is stored apart from PrimaryEntityType, so the two can
            // differ when set by separate calls. A later call overwrites the earlier one.
            DisplayNameEntityType = typeof(TEntity);
            DisplayNamePropertiesInfo = displayNameExpression.GetChainedPropertiesInfo();
            return this;
        }

        public IAuditorComponentConfigurationBuilder SetEntityId<TEntity>(Expression<Func<TEntity, long>> entityIdExpression)
        {
            PrimaryEntityType = typeof(TEntity);
            // Resolves the id property by name on TEntity through reflection. The int overload
            // below does the same for int keys.
            PrimaryEntityIdPropertyInfo = PrimaryEntityType.GetProperty(entityIdExpression.GetPropertyName());
            return this;
        }

        public IAuditorComponentConfigurationBuilder SetEntityId<TEntity>(Expression<Func<TEntity, int>> entityIdExpression)
        {
            PrimaryEntityType = typeof(TEntity);
            PrimaryEntityIdPropertyInfo = PrimaryEntityType.GetProperty(entityIdExpression.GetPropertyName());
            return this;
        }

        public IAuditorComponentConfigurationBuilder SetPrimaryEntity<TEntity>(Expression<Func<TEntity, long>> entityIdExpression, Expression<Func<TEntity, object>> displayNameExpression)
            where TEntity : class
        {
            // Sets both the display name and the id from the same entity type in one call,
            // overwriting any earlier values.
            SetDisplayName(displayNameExpression);
            SetEntityId(entityIdExpression);
            return this;
        }

        public IAuditorComponentConfigurationBuilder SetPrimaryEntity<TEntity>(Expression<Func<TEntity, int>> entityIdExpression, Expression<Func<TEntity, object>> displayNameExpression)
            where TEntity : class
        {
            SetDisplayName(displayNameExpression);
            SetEntityId(entityIdExpression);
            return this;
        }

        public IAuditorComponentConfigurationBuilder IncludeRelationship<TEntity, TRelation>(
            Expression<Func<TEntity, TRelation>> exp,
            Func<IAuditorTypeConfigurationBuilder<TRelation>, IAuditorTypeConfigurationBuilder<TRelation>> configurator)
            where TRelation : class
        {
            // Handles a single-reference navigation. The collection overload below handles
            // ICollection navigations, where TRelation is the element type. Both reduce the
            // expression to a property name and share the private method.
            var propertyName = exp.GetPropertyName();
            return IncludeRelationship<TEntity, TRelation>(propertyName, configurator);
        }

        public IAuditorComponentConfigurationBuilder IncludeRelationship<TEntity, TRelation>(
            Expression<Func<TEntity, ICollection<TRelation>>> exp,
            Func<IAuditorTypeConfigurationBuilder<TRelation>, IAuditorTypeConfigurationBuilder<TRelation>> configurator)
            where TRelation : class
        {
            var propertyName = exp.GetPropertyName();
            return IncludeRelationship<TEntity, TRelation>(propertyName, configurator);
        }

        private IAuditorComponentConfigurationBuilder IncludeRelationship<TEntity, TRelation>(
            string propertyName,
            Func<IAuditorTypeConfigurationBuilder<TRelation>, IAuditorTypeConfigurationBuilder<TRelation>> configurator)
            where TRelation : class
        {
            var entityType = typeof(TEntity);
            var propertyInfo = entityType.GetProperty(propertyName);

            // The name must resolve to a public property on TEntity; otherwise configuration fails
            // here with InvalidExpression.
            if (propertyInfo == null)
            {
                throw new LocalizedException(ErrorCode.InvalidExpression, "ErrorIncludingRelationship");
            }

            var typeConfigurator = new AuditorTypeConfigurator<TRelation>();
            // A null configurator is allowed, and the relation is then included with a default
            // type configurator. The builder the delegate returns is discarded, so the delegate
            // must configure the instance passed to it.
            configurator?.Invoke(typeConfigurator);

            if (_includedRelationships.TryGetValue(entityType, out var includedRelationships))
            {
                // Dictionary.Add throws if the same property is included twice for the same entity
                // type.
                includedRelationships.Add(propertyInfo, typeConfigurator);
            }
            else
            {
                _includedRelationships.Add(entityType,
                    new Dictionary<PropertyInfo, IAuditorTypeConfigurator>
                    {
                        { propertyInfo, typeConfigurator }
                    });
            }

            return this;
        }

        /// <summary>
        /// Keyed first by the owning entity type, then by the navigation property. Each value holds
        /// the nested configuration of the related type.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<PropertyInfo, IAuditorTypeConfigurator>> _includedRelationships
            = new Dictionary<Type, Dictionary<PropertyInfo, IAuditorTypeConfigurator>>();

        private readonly Dictionary<AuditAction, IEnumerable<Type>> _excludedTypesForActions
            = new Dictionary<AuditAction, IEnumerable<Type>>();
    }
}
