/*
 * Wraps one reflected property. The constructor compiles a boxing getter once and reads the
 * DatabaseGenerated, Timestamp and DefaultValue attributes into read-only properties.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.EntitySchema
{
    public class EntityPropertySchema<T>
    {
        private readonly PropertyInfo _propertyInfo;

        public EntityPropertySchema(PropertyInfo propertyInfo)
        {
            _propertyInfo = propertyInfo;
            var parameter = Expression.Parameter(propertyInfo.DeclaringType, "x");
            // Builds and compiles x => (object)x.Prop over the declaring type; the as cast leaves
            // GetValue null when that delegate cannot be used as Func<T, object>.
            var compiledFunction = Expression.Lambda(Expression.Convert(Expression.Property(parameter, PropertyName), typeof(object)), parameter).Compile();
            GetValue = compiledFunction as Func<T, object>;

            var attributes = propertyInfo.GetCustomAttributes(true);

            var dbGeneratedAttribute = GetAttribute<DatabaseGeneratedAttribute>(attributes);
            if (dbGeneratedAttribute != null)
            {
                DatabaseGeneratedOption = dbGeneratedAttribute.DatabaseGeneratedOption;
            }

            // This check runs after the DatabaseGenerated check, so a Timestamp attribute forces
            // Computed whatever that attribute set.
            var timestampAttribute = GetAttribute<TimestampAttribute>(attributes);
            if (timestampAttribute != null)
            {
                DatabaseGeneratedOption = DatabaseGeneratedOption.Computed;
            }

            var defaultValueAttribute = GetAttribute<DefaultValueAttribute>(attributes);
            DefaultValue = defaultValueAttribute?.Value;
        }

        private TAttr GetAttribute<TAttr>(object[] propertyAttributes) where TAttr : class
        {
            // Matches by assignability, so a subclass of the attribute counts; only the first
            // match is returned.
            return propertyAttributes.FirstOrDefault(pa => typeof(TAttr).IsAssignableFrom(pa.GetType())) as TAttr;
        }

        public string PropertyName => _propertyInfo?.Name;
        public Type PropertyType => _propertyInfo?.PropertyType;
        public Func<T, object> GetValue { get; }
        public DatabaseGeneratedOption DatabaseGeneratedOption { get; }
        public object DefaultValue { get; }
    }
}
