using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace Enterprise.Tests.P248
{
    [Collection(ProgramHost.Collection)]
    public class FeatureRefusalProgramTests
    {
        /// <summary>
        /// An analytics action without a permission of its own is refused by the framework's interceptor on the
        /// controller that requires the feature; the refusal goes out whole every time: releasing the controller
        /// after the answer checks nothing again.
        /// </summary>
        [Fact]
        public async Task A_tenant_without_the_feature_gets_the_whole_refusal_on_every_call()
        {
            var (app, tenantId) = await ODataAndFeaturesProgramTests.TenantAsync();
            var user = PermissionsProgramTests.SignedIn(app, tenantId, 1);

            for (var i = 0; i < 50; i++)
            {
                var answer = await user.GetAsync("/analytics/ApiAuthentication/GetJwtToken");
                Assert.Equal(HttpStatusCode.Forbidden, answer.StatusCode);
                Assert.Contains("Required features are not enabled. At least one of these features must be enabled: Insights.Enabled", await answer.Content.ReadAsStringAsync());
            }
        }
    }
}
