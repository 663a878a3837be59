/*
 * Runs one xUnit theory per profile key against a fresh registry and a Moq service locator. For
 * each key the test calls Register and then hands the profile to the subclass's
 * AssertRegistrations.
 */
using Moq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.Plugin;
using Xunit;
using Shouldly;

namespace UiPath.Studio.Tests.Common;
public abstract partial class ServiceRegistrationTestBase<TRegistry>
	where TRegistry : IStudioPluginServiceRegistry, new()
{
	protected readonly Mock<IServiceLocator> _serviceLocator;
	protected TRegistry _registry;

	public ServiceRegistrationTestBase()
	{
		_serviceLocator = new Mock<IServiceLocator>();
		_registry = new TRegistry();
	}

	protected abstract void AssertRegistrations(IProfile profile);

	[Theory]
	[InlineData("Console")]
	[InlineData("Development")]
	[InlineData("Business")]
	public void IsRegistered(string profileKey)
	{
		var profile = new TestProfile { ProfileKey = profileKey };
		// A false result from Register is accepted only for the Business profile. Any other key
		// reaching this branch fails the test.
		if (!Register(profile))
		{
			profileKey.ShouldBe("Business");
			return;
		}
		AssertRegistrations(profile);
	}
}
