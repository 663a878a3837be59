using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UiPath.Orchestrator.Helpers;
using Xunit;

namespace Enterprise.Tests.P148
{
    public class HelpersTests
    {
        private static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "p148-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Writes a one-type library named <paramref name="name"/> into the folder.</summary>
        private static void WriteLibrary(string folder, string name)
        {
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, folder);
            builder.DefineDynamicModule(name, name + ".dll").DefineType(name + ".Marker", TypeAttributes.Public).CreateType();
            builder.Save(name + ".dll");
        }

        [Fact]
        public void Assembly_helper_resolves_missing_assemblies_from_its_folder_until_disposed()
        {
            var folder = NewFolder();
            var name = "P148Probe" + Guid.NewGuid().ToString("N");
            WriteLibrary(folder, name);
            var later = "P148Later" + Guid.NewGuid().ToString("N");

            using (new AssemblyHelper(AppDomain.CurrentDomain, folder))
            {
                var type = Type.GetType(name + ".Marker, " + name);
                Assert.NotNull(type);
                Assert.Equal(Path.Combine(folder, name + ".dll"), type.Assembly.Location);

                // A name not found is remembered as missing, even when the file shows up afterwards.
                Assert.Null(Type.GetType(later + ".Marker, " + later));
                WriteLibrary(folder, later);
                Assert.Null(Type.GetType(later + ".Marker, " + later));
            }

            var other = "P148Other" + Guid.NewGuid().ToString("N");
            WriteLibrary(folder, other);
            Assert.Null(Type.GetType(other + ".Marker, " + other));
        }
    }
}
