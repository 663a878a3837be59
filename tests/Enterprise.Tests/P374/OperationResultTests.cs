using System;
using System.Linq;
using UiPath.Solution.Common.Commands;
using UiPath.Solution.Common.Models;
using Xunit;

namespace Enterprise.Tests.P374
{
    public class OperationResultTests
    {
        [Fact]
        public void First_failing_tool_sets_the_error_and_every_result_is_kept_per_id()
        {
            var result = new OperationResult();

            result.AddToolResult(new CommandResult { ToolId = "pack" }, "Main");
            Assert.True(result.Success);

            result.AddToolResult(new CommandResult { ToolId = "analyze", ErrorCode = 3 }, "Main");
            result.AddToolResult(new CommandResult { ToolId = "restore", ErrorCode = 5, Message = "feed down" }, "Lib");

            Assert.False(result.Success);
            Assert.Equal(3, result.ErrorCode);
            Assert.Equal("analyze failed, but did not provide a reason", result.Message);
            Assert.Equal(new[] { "pack", "analyze" }, result.ToolResults["Main"].Select(r => r.ToolId));
            Assert.Single(result.ToolResults["Lib"]);
        }

        [Fact]
        public void An_exception_keeps_its_error_over_later_tool_failures()
        {
            var result = new OperationResult().WithException(new InvalidOperationException("no project"));

            result.AddToolResult(new CommandResult { ToolId = "pack", ErrorCode = 1, Message = "bad" }, "Main");

            Assert.Equal(200, result.ErrorCode);
            Assert.Equal("no project", result.Message);
        }

        [Fact]
        public void Packages_are_kept_per_project_and_a_single_package_replaces_them()
        {
            var result = new OperationResult();
            result.AddPackage(new NugetPackage("A", "1.0.0", "/out/A.1.0.0.nupkg"), "p1");
            result.AddPackage(new NugetPackage("B", "1.0.0", "/out/B.1.0.0.nupkg"), "p1");
            result.AddPackage(new NugetPackage("C", "2.0.0", "/out/C.2.0.0.nupkg"), "p2");

            Assert.Equal(new[] { "A", "B", "C" }, result.Packages.Select(p => p.Id));

            result.SetPackage(new NugetPackage("S", "3.0.0", "/out/S.3.0.0.nupkg"));

            Assert.Equal("_", Assert.Single(result.PackagesDictionary).Key);
            Assert.Equal("S", Assert.Single(result.Packages).Id);
        }
    }
}
