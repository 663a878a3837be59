using System.Data;
using System.IO;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>The custom types' schema: the compiler commands that rebuild a project's generated types, kept in the project.</summary>
    public class C_JitCustomTypesTests
    {
        private static readonly string Project = Path.Combine(Path.GetTempPath(), "c194", "jit");

        [Fact]
        public void Each_appended_command_is_kept_in_the_projects_versioned_schema_file_and_read_back_in_order()
        {
            var files = new MockFileSystem();
            files.AddDirectory(Path.Combine(Project, ".local", "JitCustomTypes"));
            var schema = new JitAssemblySchemaSerializer(files);

            schema.AppendCommandToSchema(Project, new JitAssemblyCompilerCommand { ProviderName = "first" });
            schema.AppendCommandToSchema(Project, new JitAssemblyCompilerCommand { ProviderName = "second" });

            var read = new JitAssemblySchemaSerializer(files).GetJitAssemblySchema(Project);
            Assert.Equal(new[] { "first", "second" }, read.JitAssemblyCompilerCommands.ConvertAll(c => c.ProviderName));
            Assert.Contains(files.AllFiles, f => f.EndsWith("JitCustomTypesSchema.v1.json"));
        }

        [Fact]
        public void A_missing_or_unreadable_schema_reads_as_no_commands()
        {
            var files = new MockFileSystem();
            var schema = new JitAssemblySchemaSerializer(files);

            Assert.Empty(schema.GetJitAssemblySchema(Project).JitAssemblyCompilerCommands);

            files.AddFile(Path.Combine(Project, ".local", "JitCustomTypes", "JitCustomTypesSchema.v1.json"), new MockFileData("{ not json"));
            Assert.Empty(schema.GetJitAssemblySchema(Project).JitAssemblyCompilerCommands);
        }

        [Fact]
        public void Colliding_column_names_get_suffixes_that_no_other_column_already_has()
        {
            var columns = new[] { new DataColumn("a b"), new DataColumn("a-b"), new DataColumn("a_b1") };

            var names = UiPath.StudioCommon.CustomEntities.ColumnPropertiesHelper.GetCuratedPropertyNames(columns);

            Assert.Equal(3, names.Values.Distinct().Count());
            Assert.Equal("a_b1", names[columns[2]]);
        }
    }
}
