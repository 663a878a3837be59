using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UiPath.Orchestrator.Helpers;
using Xunit;

namespace Enterprise.Tests.P293
{
    /// <summary>The assembly helper that part 293 names, as part 148 builds it.</summary>
    public class AssemblyHelperTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "p293-" + Guid.NewGuid().ToString("N"));

        public AssemblyHelperTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        private void WriteLibrary(string name)
        {
            var builder = new PersistedAssemblyBuilder(new AssemblyName(name), typeof(object).Assembly);
            builder.DefineDynamicModule(name).DefineType(name + ".Marker", TypeAttributes.Public).CreateType();
            builder.Save(Path.Combine(_folder, name + ".dll"));
        }

        [Fact]
        public void Missing_assemblies_resolve_from_the_folder_until_disposed_and_misses_are_remembered()
        {
            var name = "P293Probe" + Guid.NewGuid().ToString("N");
            var later = "P293Later" + Guid.NewGuid().ToString("N");
            var other = "P293Other" + Guid.NewGuid().ToString("N");
            WriteLibrary(name);

            using (new AssemblyHelper(AppDomain.CurrentDomain, _folder))
            {
                var type = Type.GetType(name + ".Marker, " + name);
                Assert.Equal(Path.Combine(_folder, name + ".dll"), type.Assembly.Location);

                Assert.Null(Type.GetType(later + ".Marker, " + later));
                WriteLibrary(later);
                Assert.Null(Type.GetType(later + ".Marker, " + later));
            }

            WriteLibrary(other);
            Assert.Null(Type.GetType(other + ".Marker, " + other));
        }
    }
}
