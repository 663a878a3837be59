/*
 * Entity Framework Core model helpers. AddQueryFilter merges an interface-typed filter into an
 * entity's existing global query filter. SetPropertyConverters stores DateTime values as UTC,
 * reads them back marked UTC, and stores enums as strings. Both act on one IMutableEntityType per
 * call, so callers apply them entity by entity while building the model.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace UiPath.TestManagementHub.Common.Extensions;

public static class ModelBuilderExtensions
{
    /// <summary>
    /// Each call ANDs onto whatever filter is already set. For example, an existing filter e =&gt;
    /// e.A and a new filter x =&gt; x.B become e =&gt; e.A &amp;&amp; e.B over one parameter.
    /// Entity types that don't implement TInterface are left unchanged.
    /// </summary>
    public static void AddQueryFilter<TInterface>(this IMutableEntityType entityType, Expression<Func<TInterface, bool>> expression)
    {
        if (!typeof(TInterface).IsAssignableFrom(entityType.ClrType)) return;

        var parameter = Expression.Parameter(entityType.ClrType);
        // The interface parameter is replaced with one typed as the concrete entity, so the
        // resulting lambda takes the entity type that SetQueryFilter expects.
        Expression body = ReplacingExpressionVisitor.Replace(expression.Parameters.Single(), parameter, expression.Body);

        var currentQueryFilter = entityType.GetQueryFilter();
        if (currentQueryFilter != null)
        {
            // The existing filter's own parameter is rebound to the same new parameter; without
            // this, the combined body would reference two different parameters.
            var currentExpressionFilter = ReplacingExpressionVisitor.Replace(
                (currentQueryFilter).Parameters.Single(), parameter, (currentQueryFilter).Body);
            body = Expression.AndAlso(currentExpressionFilter, body);
        }

        var lambdaExpression = Expression.Lambda(body, parameter);

        entityType.SetQueryFilter(lambdaExpression);
    }

    public static void SetPropertyConverters(this ModelBuilder modelBuilder, IMutableEntityType entityType)
    {
        foreach (var property in entityType.GetProperties())
        {
            if (property.ClrType == typeof(DateTime))
            {
                // Writes convert to UTC, and reads only mark the kind as UTC without shifting the
                // value. For example, a Local 10:00 at UTC+2 is stored as 08:00 and read back as
                // 08:00 UTC.
                modelBuilder
                    .Entity(entityType.ClrType)
                    .Property<DateTime>(property.Name)
                    .HasConversion<DateTime>(
                        v => v.ToUniversalTime(),
                        v => DateTime.SpecifyKind(v, DateTimeKind.Utc)
                    );
            }
            else if (property.ClrType == typeof(DateTime?))
            {
                // Same conversion for nullable columns; null passes through unchanged in both
                // directions.
                modelBuilder
                    .Entity(entityType.ClrType)
                    .Property<DateTime?>(property.Name)
                    .HasConversion<DateTime?>(
                        v => v.HasValue ? v.Value.ToUniversalTime() : v,
                        v => v.HasValue ? DateTime.SpecifyKind(v.Value, DateTimeKind.Utc) : v
                    );
            }
            else if(property.ClrType.IsEnum)
            {
                // Builds an EnumToStringConverter for the concrete enum type by reflection,
                // because the type argument is only known at run time; the created object is set
                // as the property's converter.
                var converterType = typeof(EnumToStringConverter<>).MakeGenericType(property.ClrType);
                if (Activator.CreateInstance(converterType, new ConverterMappingHints()) is ValueConverter converter)
                {
                    property.SetValueConverter(converter);
                }
            }
        }
    }
}
