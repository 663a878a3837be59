using System.Linq;
using UiPath.Platform.UnifiedAudit.Client.Api.Common;
using UiPath.Platform.UnifiedAudit.Common.EventMetadata;
using Xunit;

namespace Enterprise.Tests.P354
{
    public class EventMetadataTests
    {
        [Fact]
        public void Initialize_loads_the_organization_and_tenant_catalogues_once_with_the_constants_names()
        {
            EventMetadata.Initialize();
            EventMetadata.Initialize();

            Assert.Equal(new[] { Constants.Identity, Constants.oms, Constants.Sample_Do_Not_Use }, EventMetadata.OrgSources.Keys.OrderBy(k => k).ToArray());
            Assert.Equal(new[] { Constants.Orchestrator }, EventMetadata.TenantSources.Keys.ToArray());

            var sample = EventMetadata.OrgSources["sample-do-not-use"].EventTargets.Single(t => t.Name == Constants.Sample_Do_Not_Use_Targets.AuthorService);
            Assert.Contains(Constants.Sample_Do_Not_Use_Targets.AuthorService_Events.Read_2, sample.EventTypes.Select(e => e.Type));
            Assert.Contains(Constants.Identity_Targets.User_Events.Invite, EventMetadata.OrgSources[Constants.Identity].EventTargets.Single(t => t.Name == Constants.Identity_Targets.User).EventTypes.Select(e => e.Name));
        }
    }
}
