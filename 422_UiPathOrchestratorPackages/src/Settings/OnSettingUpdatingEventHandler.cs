/*
 * Copies changes to deployment settings into the stored processes or libraries feed entity. On
 * each setting-changing event it maps the setting name to the feed it affects and ignores
 * unrelated settings. It rejects deletions of feed settings, then writes the new value into that
 * feed's row for the setting's tenant. It works on the Changing event, so the feed row is updated
 * in the same unit of work as the setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Configuration;
using Abp.Domain.Uow;
using Abp.Events.Bus.Entities;
using Abp.Events.Bus.Handlers;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Packages.Feeds;
using UiPath.Orchestrator.Packages.Storage;

namespace UiPath.Orchestrator.Packages.Settings
{
    public sealed class OnSettingUpdatingEventHandler : IAsyncEventHandler<EntityChangingEventData<Setting>>
    {
        /// <summary>
        /// Names are matched case-insensitively. This set and the libraries set share no names, so
        /// a setting maps to at most one feed.
        /// </summary>
        private static readonly HashSet<string> ProcessesSettings = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "DeploymentUrl",
            "InternalDeployment",
            "NuGet.Packages.ApiKey",
            "Deployment.Processes.AuthenticationType",
            "DeploymentBasicAuthentication",
            "DeploymentBasicUsername",
            "DeploymentBasicPassword",
            "SecureDeployment",
            "NuGetServiceApiKey"
        };

        private static readonly IReadOnlyCollection<string> LibrariesSettings = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Deployment.Libraries.Url",
            "Deployment.Libraries.Internal",
            "NuGet.Activities.ApiKey",
            "Deployment.Libraries.AuthenticationType",
            "Deployment.Libraries.BasicUsername",
            "Deployment.Libraries.BasicPassword",
            "ActivitiesFeed"
        };

        private readonly IUiPathRepository<UiPackageFeed, Guid> _repository;
        private readonly IUnitOfWorkManager _uowManager;

        public OnSettingUpdatingEventHandler(IUiPathRepository<UiPackageFeed, Guid> repository, IUnitOfWorkManager uowManager)
        {
            _repository = repository;
            _uowManager = uowManager;
        }

        public Task HandleEventAsync(EntityChangingEventData<Setting> eventData)
        {
            var entity = eventData.Entity;
            var feedName = ResolveSettingAffectedFeedName(entity);
            if (feedName == null)
            {
                return Task.CompletedTask;
            }

            // Deleting a feed-related setting throws here; nothing is copied to the feed.
            if (eventData is EntityDeletingEventData<Setting>)
            {
                throw new InvalidOperationException("Can't synchronize package feeds when a deployment setting is being deleted");
            }

            // Processes settings with no tenant are ignored. Libraries settings with no tenant
            // still update the feed row whose tenant id is null.
            if (!entity.TenantId.HasValue && feedName == StandardFeeds.ProcessesNormalized)
            {
                return Task.CompletedTask;
            }

            return UpdateFeedAsync(feedName, entity);
        }

        private async Task UpdateFeedAsync(string feedName, Setting setting)
        {
            // The tenant scope lets the repository see the setting's tenant, and the query also
            // filters by that tenant id explicitly. If the feed row is missing, this throws
            // instead of creating one.
            using var tenantScope = _uowManager.Current.SetTenantId(setting.TenantId);
            var entity = await _repository.GetQuery().FirstOrDefaultAsync(x => x.TenantId == setting.TenantId && x.NormalizedName == feedName)
                    ?? throw new InvalidOperationException($"{feedName} feed entity was not found for tenant {setting.TenantId}");

            switch (setting.Name)
            {
                case "NuGet.Packages.ApiKey":
                case "NuGet.Activities.ApiKey":
                case "NuGetServiceApiKey":
                    entity.ApiKey = setting.Value;
                    break;
                // Any change to this setting sets Basic, whatever its value.
                case "DeploymentBasicAuthentication":
                    entity.AuthenticationType = FeedAuthenticationType.Basic;
                    break;
                case "Deployment.Libraries.BasicUsername":
                case "DeploymentBasicUsername":
                    // Empty values are stored as null rather than as an empty string.
                    entity.BasicUserName = string.IsNullOrEmpty(setting.Value) ? null : setting.Value;
                    break;
                case "Deployment.Libraries.BasicPassword":
                case "DeploymentBasicPassword":
                    entity.BasicPassword = string.IsNullOrEmpty(setting.Value) ? null : setting.Value;
                    break;
                case "DeploymentUrl":
                case "Deployment.Libraries.Url":
                case "ActivitiesFeed":
                    // An empty URL leaves the current ExternalUrl unchanged.
                    if (!string.IsNullOrEmpty(setting.Value))
                    {
                        entity.ExternalUrl = setting.Value;
                    }
                    break;
                case "Deployment.Libraries.Internal":
                case "InternalDeployment":
                    // Only "false", in any letter case, marks the feed external; any other value,
                    // including null, marks it internal.
                    entity.IsExternal = string.Equals("false", setting.Value, StringComparison.OrdinalIgnoreCase);

                    break;
                case "SecureDeployment":
                    // A value of "true" only sets the feed public; any other value sets it
                    // non-public and clears authentication.
                    var isAnonymous = !string.Equals("true", setting.Value, StringComparison.OrdinalIgnoreCase);

                    entity.IsPublic = !isAnonymous;

                    if (!isAnonymous)
                    {
                        break;
                    }

                    entity.AuthenticationType = FeedAuthenticationType.None;

                    break;
                case "Deployment.Processes.AuthenticationType":
                case "Deployment.Libraries.AuthenticationType":
                    // Parsing ignores case: "basic" gives Basic and IsPublic true, "None" gives
                    // IsPublic false. An unknown value throws.
                    if (!Enum.TryParse<FeedAuthenticationType>(setting.Value, ignoreCase: true, out var feedAuthType))
                    {
                        throw new InvalidOperationException("Unknown feed authentication type:" + setting.Value);
                    }
                    entity.AuthenticationType = feedAuthType;
                    entity.IsPublic = feedAuthType != FeedAuthenticationType.None;
                    break;
            }

            // The entity is marked as updated; it is saved with the surrounding unit of work.
            _repository.Update(entity);
        }

        /// <summary>
        /// Returns the normalized feed name for a known setting, or null for a setting that affects
        /// no feed.
        /// </summary>
        private static string ResolveSettingAffectedFeedName(Setting setting)
        {
            if (ProcessesSettings.Contains(setting.Name))
            {
                return StandardFeeds.ProcessesNormalized;
            }

            if (LibrariesSettings.Contains(setting.Name))
            {
                return StandardFeeds.LibrariesNormalized;
            }

            return null;
        }
    }
}
