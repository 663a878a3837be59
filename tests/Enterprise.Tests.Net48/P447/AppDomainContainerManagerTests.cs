using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Configuration;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared.Assemblies;
using Xunit;

namespace Enterprise.Tests.P447
{
    /// <summary>
    /// The workflow domains that the plug-in opens projects in: one prepared ahead for each open, and one staged
    /// with the assemblies it has loaded, handed to the next open of the same assemblies.
    /// </summary>
    public class AppDomainContainerManagerTests
    {
        private sealed class Domain : IAppDomainContainer
        {
            public int Disposals;
            public string Name => "staged";
            public IAssemblyContainer AssemblyContainer => null;
            public IEnumerable<IAssemblyInfo> Assemblies => null;
            public T Create<T>() => default;
            public IAppDomainServiceHost CreateHost() => null;
            public bool IsDisposed => Disposals > 0;
            public void Dispose() => Disposals++;
        }

        [Fact]
        public void A_staged_domain_goes_once_to_the_next_open_of_the_same_assemblies()
        {
            using (var manager = new AppDomainContainerManager())
            {
                var domain = new Domain();
                manager.SetStaged(domain, new[] { @"C:\P\A.dll", @"C:\P\B.dll" });

                Assert.Null(manager.GetStaged(new[] { @"C:\P\A.dll" }));
                Assert.Same(domain, manager.GetStaged(new[] { @"c:\p\b.dll", @"C:\P\A.DLL", @"C:\P\A.dll" }));
                Assert.Null(manager.GetStaged(new[] { @"C:\P\A.dll", @"C:\P\B.dll" }));
                Assert.False(domain.IsDisposed);
            }
        }

        [Fact]
        public void Staging_another_domain_or_clearing_unloads_the_staged_one_once()
        {
            using (var manager = new AppDomainContainerManager())
            {
                var first = new Domain();
                var second = new Domain();
                manager.SetStaged(first, new[] { "A.dll" });
                manager.SetStaged(second, new[] { "A.dll" });
                Assert.Equal(1, first.Disposals);

                second.Dispose();
                manager.ClearStaged();
                Assert.Equal(1, second.Disposals);
                Assert.Null(manager.GetStaged(new[] { "A.dll" }));
            }
        }

        [Fact]
        public void Staging_needs_a_domain_and_its_assemblies()
        {
            using (var manager = new AppDomainContainerManager())
            {
                Assert.Throws<ArgumentNullException>(() => manager.SetStaged(new Domain(), null));
                Assert.Throws<ArgumentNullException>(() => manager.SetStaged(null, new[] { "A.dll" }));
                Assert.Throws<ArgumentNullException>(() => manager.GetStaged(null));
            }
        }

        [Fact]
        public async Task Each_open_gets_its_own_prepared_domain_and_none_after_disposal()
        {
            var manager = new AppDomainContainerManager();
            var first = await manager.Create();
            var second = await manager.Create();

            Assert.NotSame(first, second);
            Assert.StartsWith("Workflow domain [", first.Name);
            Assert.Throws<InvalidOperationException>(() => first.Create<Domain>());

            first.Dispose();
            second.Dispose();
            manager.Dispose();
            await Assert.ThrowsAsync<ObjectDisposedException>(() => manager.Create());
        }
    }
}
