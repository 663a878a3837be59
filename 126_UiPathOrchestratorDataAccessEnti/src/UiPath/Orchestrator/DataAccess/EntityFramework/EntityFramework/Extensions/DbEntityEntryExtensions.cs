/*
 * Reads the entity type and the Id and TenantId values from an Entity Framework change-tracker
 * entry. GetObjectType uses ObjectContext.GetObjectType, which maps a proxy type to its entity
 * type.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Extensions
{
    public static class DbEntityEntryExtensions
    {
        public static Type GetObjectType(this DbEntityEntry entry) => ObjectContext.GetObjectType(entry.Entity.GetType());
        public static string GetObjectTypeName(this DbEntityEntry entry) => entry.GetObjectType().Name;
        /// <summary>
        /// Returns null when the entity has no Id property, because the exception is swallowed, or
        /// when the value is not an int or a long; e.g. a Guid key gives null.
        /// </summary>
        public static long? GetEntityId(this DbEntityEntry entry)
        {
            try
            {
                DbPropertyEntry idProperty = entry.Property("Id");
                if (idProperty != null)
                {
                    if (idProperty.CurrentValue is long  || idProperty.CurrentValue is int) 
                    {
                        return Convert.ToInt64(idProperty.CurrentValue);
                    }
                }
            }
            catch(Exception) { }
            return null;
        }
        /// <summary>
        /// A long TenantId outside int range makes Convert.ToInt32 throw OverflowException, which
        /// is caught here, so the result is null.
        /// </summary>
        public static int? GetTenantId(this DbEntityEntry entry)
        {
            try
            {
                DbPropertyEntry tenantIdProperty = entry.Property("TenantId");

                if (tenantIdProperty != null)
                {
                    if (tenantIdProperty.CurrentValue is long || tenantIdProperty.CurrentValue is int)
                    {
                        return Convert.ToInt32(tenantIdProperty.CurrentValue);
                    }
                }
            }
            catch (Exception) { }

            return null;
        }
    }
}
