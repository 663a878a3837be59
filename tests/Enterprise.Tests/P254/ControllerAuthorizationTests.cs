using System;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Routing;
using UiPath.Platform.Rbac.DTOs;
using UiPath.Platform.Rbac.Security;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Security;
using UiPath.TestManagementHub.TestManagement;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Security;
using Xunit;

namespace Enterprise.Tests.P254;

public class ControllerAuthorizationTests
{
    private static readonly Type[] Controllers = typeof(TestManagementServiceProviderSetup).Assembly.GetTypes()
        .Where(t => typeof(ControllerBase).IsAssignableFrom(t)).ToArray();

    private static string[] Constants(Type type) => type.GetFields(BindingFlags.Public | BindingFlags.Static)
        .Where(f => f.IsLiteral).Select(f => (string)f.GetRawConstantValue()).ToArray();

    private static MemberInfo[] ClassesAndActions() =>
        Controllers.Concat<MemberInfo>(Controllers.SelectMany(c => c.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))).ToArray();

    [Fact]
    public void Every_policy_and_scope_the_controllers_ask_for_is_one_the_program_defines()
    {
        var policies = Constants(typeof(TMHPolicies));
        var scopes = Constants(typeof(OAuthScopeNames));
        Assert.NotEmpty(Controllers);

        foreach (var member in ClassesAndActions())
        {
            foreach (var ui in member.GetCustomAttributes<UiAuthorizeAttribute>())
            {
                Assert.All(ui.Policies, p => Assert.Contains(p, policies));
            }
            foreach (var oauth in member.GetCustomAttributes<OAuthAuthorizeAttribute>())
            {
                Assert.All(oauth.Scopes, s => Assert.Contains(s, scopes));
            }
        }
    }

    [Fact]
    public void Every_permission_the_controllers_check_on_a_project_or_tenant_is_a_known_permission()
    {
        var permissions = Constants(typeof(RbacPermissionNameConstants));
        var checkedPermissions = ClassesAndActions()
            .SelectMany(m => m.GetCustomAttributes<RbacAttribute>())
            .SelectMany(a => ((RbacValidationRequest)a.Arguments[0]).Permissions)
            .ToArray();

        Assert.Contains(RbacPermissionNameConstants.TestCaseRead, checkedPermissions);
        Assert.All(checkedPermissions, p => Assert.Contains(p, permissions));
    }

    [Fact]
    public void Writing_test_steps_needs_a_licensed_user_while_reading_needs_a_user()
    {
        var controller = Controllers.Single(c => c.Name == "TestStepsControllerBase");
        var classPolicies = controller.GetCustomAttributes<UiAuthorizeAttribute>().SelectMany(a => a.Policies).ToArray();
        Assert.Equal(new[] { TMHPolicies.TmhPolicyIsUser }, classPolicies);

        var writes = controller.GetMethods().Where(m => m.GetCustomAttributes<HttpMethodAttribute>().Any(h => h is not HttpGetAttribute)).ToArray();
        Assert.NotEmpty(writes);
        Assert.All(writes, m => Assert.Contains(TMHPolicies.TmhPolicyIsLicensedUser,
            m.GetCustomAttributes<UiAuthorizeAttribute>().SelectMany(a => a.Policies)));
    }

    [Fact]
    public void Every_test_case_log_artifact_read_needs_a_project_permission()
    {
        var controller = Controllers.Single(c => c.Name == "TestCaseLogArtifactsController");
        var reads = controller.GetMethods().Where(m => m.IsDefined(typeof(HttpGetAttribute))).ToArray();

        Assert.NotEmpty(reads);
        Assert.All(reads, m => Assert.True(m.IsDefined(typeof(HasPermissionOnProjectAttribute)), m.Name));
    }
}
