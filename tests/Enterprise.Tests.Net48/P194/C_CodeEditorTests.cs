using UiPath.Studio.Plugin.Workflow.Widgets.CodeEditor;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>The code editor widget wraps the user's code in a method whose parameters are the activity's arguments.</summary>
    public class C_CodeEditorTests
    {
        private static readonly CodeArgument[] Arguments =
        {
            new CodeArgument("name", "System.String", CodeArgumentDirection.In),
            new CodeArgument("count", "System.Int32", CodeArgumentDirection.Out),
        };

        [Fact]
        public void CSharp_code_runs_in_a_method_that_takes_the_inputs_and_the_outputs_by_reference_under_the_imports()
        {
            var (prelude, postscript) = new MethodBodyHeaderBuilder().Build(" C# ", Arguments, new[] { "System.Linq", " " });

            Assert.Equal("using System.Linq;\nnamespace UiPath.Code { public class UiPathCodeRunner { public static void Run(System.String name, ref System.Int32 count) {\n", prelude.Replace("\r\n", "\n"));
            Assert.Equal("\r\n}}}", postscript);
        }

        [Fact]
        public void Visual_Basic_code_runs_in_a_sub_that_takes_the_outputs_by_reference_and_another_language_gets_no_wrapping()
        {
            var builder = new MethodBodyHeaderBuilder();

            var (prelude, postscript) = builder.Build("vb", Arguments, new[] { "System.Linq" });

            Assert.Equal("Imports System.Linq\nModule UiPathCodeRunner\nSub Run(ByVal name As System.String, ByRef count As System.Int32)\n", prelude.Replace("\r\n", "\n"));
            Assert.Equal("\r\nEnd Sub\r\nEnd Module", postscript);
            Assert.Equal((string.Empty, string.Empty), builder.Build("python", Arguments, null));
        }
    }
}
