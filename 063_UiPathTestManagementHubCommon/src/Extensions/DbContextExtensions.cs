using Microsoft.EntityFrameworkCore;

namespace UiPath.TestManagementHub.Common.Extensions;

public static class DbContextExtensions
{
    /// <summary>
    /// Stops tracking the entity that has the same key as the given one, so a later save does not
    /// retry its insert. False when no such entity is tracked.
    /// </summary>
    public static bool TryRemove<TEntity>(this DbContext context, TEntity entity) where TEntity : class
    {
        var key = entity == null ? null : context.Model.FindEntityType(entity.GetType())?.FindPrimaryKey();
        if (key == null)
        {
            return false;
        }

        var keyValues = key.Properties.Select(p => p.PropertyInfo?.GetValue(entity)).ToArray();
        var entry = context.ChangeTracker.Entries()
            .FirstOrDefault(e => e.Metadata.FindPrimaryKey() == key
                && key.Properties.Select(p => e.Property(p.Name).CurrentValue).SequenceEqual(keyValues));
        if (entry == null)
        {
            return false;
        }

        entry.State = EntityState.Detached;
        return true;
    }
}
