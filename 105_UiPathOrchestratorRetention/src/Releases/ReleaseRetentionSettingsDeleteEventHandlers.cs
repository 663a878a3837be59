using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Entities.Auditing;
using Abp.Events.Bus.Entities;
using Abp.Events.Bus.Handlers;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Model.Blobs;

namespace UiPath.Orchestrator.Retention.Releases;

/// <summary>
/// Policies deleting.
/// </summary>
internal class ReleaseRetentionSettingsDeleteEventHandlers : ISingletonDependency,
    IAsyncEventHandler<EntityDeletingEventData<UiRelease>>,
    IAsyncEventHandler<EntityDeletingEventData<UiBucket>>
{
    private readonly IReleaseRetentionTables _database;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReleaseRetentionSettingsDeleteEventHandlers" /> class.
    /// </summary>
    /// <param name="database">The database.</param>
    public ReleaseRetentionSettingsDeleteEventHandlers(IReleaseRetentionTables database)
    {
        _database = database;
    }

    /// <summary>
    /// Handles the UiRelease entity deleting event.
    /// </summary>
    /// <param name="eventData">The event data.</param>
    /// <returns>The async task.</returns>
    public async Task HandleEventAsync(EntityDeletingEventData<UiRelease> eventData)
    {
        // At most one settings row per release is expected; SingleOrDefaultAsync throws if more
        // than one matches.
        var releaseRetentionSettings = await _database.ReleaseRetentionSettings.SingleOrDefaultAsync(x => x.ReleaseId == eventData.Entity.Id);
        // A release without its own settings is left as is; nothing to remove.
        if (releaseRetentionSettings != null)
        {
            // Only marks the row for removal; it is saved with the surrounding unit of work that
            // deletes the release.
            _database.ReleaseRetentionSettings.Remove(releaseRetentionSettings);
        }
    }

    /// <summary>
    /// Handles the UiBucket entity deleting event.
    /// </summary>
    /// <param name="eventData">The event data.</param>
    /// <returns>The async task.</returns>
    public async Task HandleEventAsync(EntityDeletingEventData<UiBucket> eventData)
    {
        // A bucket can be shared by many releases, so every settings row pointing at it is
        // removed, not just one.
        var releaseRetentionSettingsInBucket = await _database.ReleaseRetentionSettings.Where(x => x.BucketId == eventData.Entity.Id).ToListAsync();
        foreach (var releaseRetentionSetting in releaseRetentionSettingsInBucket)
        {
            _database.ReleaseRetentionSettings.Remove(releaseRetentionSetting);
        }
    }
}
