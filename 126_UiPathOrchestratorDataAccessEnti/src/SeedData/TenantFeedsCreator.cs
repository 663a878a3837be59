using System;
using System.Globalization;
using System.Linq;
using Abp.Configuration;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Feeds;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData
{
    public class TenantFeedsCreator
    {
        private readonly UiPathDbContext _context;
        private readonly ISettingsProvider _settingsProvider;
        private readonly int _tenantId;

        public TenantFeedsCreator(UiPathDbContext context, ISettingsProvider settingsProvider, int tenantId)
        {
            _context = context;
            _settingsProvider = settingsProvider;
            _tenantId = tenantId;
        }

        /// <summary>
        /// Adds the tenant's processes and libraries feeds when missing, set up from the
        /// application's deployment settings as the feeds manager sets up standard feeds; an
        /// internal feed gets a new API key, which the tenant's settings keep.
        /// </summary>
        public void Create()
        {
            CreateFeed(StandardFeeds.Processes, FeedType.Processes, "InternalDeployment", "DeploymentUrl", "Deployment.Processes.AuthenticationType", "NuGet.Packages.ApiKey");
            CreateFeed(StandardFeeds.Libraries, FeedType.Library, "Deployment.Libraries.Internal", "Deployment.Libraries.Url", "Deployment.Libraries.AuthenticationType", "NuGet.Activities.ApiKey");
            _context.SaveChanges();
        }

        private void CreateFeed(string name, FeedType purpose, string internalSetting, string urlSetting, string authenticationSetting, string apiKeySetting)
        {
            var normalizedName = UiPackageFeed.NormalizeFeedName(name);
            if (_context.PackageFeeds.Any(f => f.TenantId == _tenantId && f.NormalizedName == normalizedName && !f.IsDeleted))
                return;

            var feed = new UiPackageFeed
            {
                Id = Guid.NewGuid(),
                TenantId = _tenantId,
                Name = name,
                NormalizedName = normalizedName,
                Purpose = purpose,
                IsPublic = true,
                IsExternal = string.Equals(_settingsProvider.GetAppSettingsValue(internalSetting)?.Trim(), "false", StringComparison.OrdinalIgnoreCase),
            };
            var url = _settingsProvider.GetAppSettingsValue(urlSetting);
            if (!string.IsNullOrWhiteSpace(url))
                feed.ExternalUrl = url;
            if (Enum.TryParse(_settingsProvider.GetAppSettingsValue(authenticationSetting), true, out FeedAuthenticationType authenticationType))
            {
                feed.AuthenticationType = authenticationType;
                feed.IsPublic = authenticationType != FeedAuthenticationType.WindowsAuthentication;
            }
            if (!feed.IsExternal)
            {
                feed.ApiKey = Guid.NewGuid().ToString("n", CultureInfo.InvariantCulture);
                var setting = _context.Settings.FirstOrDefault(s => s.TenantId == _tenantId && s.UserId == null && s.Name == apiKeySetting);
                if (setting == null)
                    _context.Settings.Add(new Setting(_tenantId, null, apiKeySetting, feed.ApiKey));
                else
                    setting.Value = feed.ApiKey;
            }
            _context.PackageFeeds.Add(feed);
        }
    }
}
