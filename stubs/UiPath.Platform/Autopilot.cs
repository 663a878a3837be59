// Stand-in for the platform's contracts for resolving an activity's generic type from the
// properties a model gave it (the resolver is an activity package's service).
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Activities.Api.Base;

namespace UiPath.Platform.Autopilot
{
    /// <summary>One property of an activity as a model gave it: a value, or named or unnamed children.</summary>
    public class AutopilotActivityProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public List<AutopilotActivityProperty> Children { get; set; } = new();
    }

    public class AutopilotActivityTypeResolveRequest
    {
        public string OrganizationId { get; set; }
        public string TenantId { get; set; }
        public string ActivityTypeWithoutGenericArgs { get; set; }
        public List<AutopilotActivityProperty> Props { get; set; } = new();
    }

    public class AutopilotActivityTypeResolveResult
    {
        public bool Success { get; set; }
        public Type ActivityType { get; set; }
    }

    /// <summary>The options of a custom type that a resolver asks the host to generate, as the host's type.</summary>
    public class BundleOptionsWrapper
    {
        public BundleOptionsWrapper(object bundleOptions) => BundleOptions = bundleOptions;
        public object BundleOptions { get; }
    }

    /// <summary>An activity package's service that closes one of its generic activity types.</summary>
    public interface IAutopilotActivityTypeResolver
    {
        Task<AutopilotActivityTypeResolveResult> TryResolveActivityType(
            AutopilotActivityTypeResolveRequest request,
            IAccessProvider accessProvider,
            Func<Type, string, BundleOptionsWrapper, Task<Type>> generateCustomType);
    }
}
