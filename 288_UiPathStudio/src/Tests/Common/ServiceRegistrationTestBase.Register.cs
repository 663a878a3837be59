using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Tests.Common;

public abstract partial class ServiceRegistrationTestBase<TRegistry>
{
	/// <summary>Runs the plug-in's registry against the mocked locator; false when it does not load for the profile.</summary>
	protected bool Register(IProfile profile) => _registry.Register(_serviceLocator.Object, profile);
}
