using System;
using System.Linq;
using UiPath.Common;
using UiPath.Common.Helpers;
using UiPath.Common.Validations;
using Xunit;

namespace Enterprise.Tests.P349
{
    public class VersionAndKeyTests
    {
        [Fact]
        public void SemanticVersion_ReadsTheReleaseAndComparesAnInstalledVersionWithTheOfferedOne()
        {
            var offered = new SemanticVersion("21.4.3-beta.2+build.7");
            Assert.Equal(new Version(21, 4, 3), offered.ReleaseVersion);
            Assert.Equal("beta.2", offered.PreRelease);
            Assert.Equal(new Version(20, 10, 0), new SemanticVersion("20.10").ReleaseVersion);

            Assert.Equal(SemanticVersion.UpgradeCheckStatus.SameVersion, new SemanticVersion("21.4.3-beta.2").IsUpgradableTo(offered));
            Assert.Equal(SemanticVersion.UpgradeCheckStatus.IsLower, new SemanticVersion("21.4.2").IsUpgradableTo(offered));
            Assert.Equal(SemanticVersion.UpgradeCheckStatus.IsHigher, new SemanticVersion("21.10.0").IsUpgradableTo(offered));
            Assert.Equal(SemanticVersion.UpgradeCheckStatus.IsLower, new SemanticVersion("21.4.3-beta.1").IsUpgradableTo(offered));
            Assert.Equal(SemanticVersion.UpgradeCheckStatus.IsLower, new SemanticVersion("21.4.3-beta.2").IsUpgradableTo(new SemanticVersion("21.4.3-beta.10")));
            // The stable release of the same version is above its pre-releases.
            Assert.Equal(SemanticVersion.UpgradeCheckStatus.DowngradeRequired, new SemanticVersion("21.4.3").IsUpgradableTo(offered));

            Assert.Throws<ArgumentException>(() => new SemanticVersion(null));
            Assert.Throws<ArgumentException>(() => new SemanticVersion("21"));
            Assert.Throws<ArgumentException>(() => new SemanticVersion("a.b.c"));
        }

        [Fact]
        public void HostValidator_AcceptsAResolvingDomainAndRejectsAMalformedOne()
        {
            LocalizedString error = null;
            Assert.True(HostValidator.ValidateDomainName("localhost", ref error));
            Assert.True(error.IsEmpty);

            Assert.False(HostValidator.ValidateDomainName("not a domain", ref error));
            Assert.False(error.IsEmpty);
        }
    }
}
