using System;
using System.IO;

namespace Enterprise.Tests;

/// <summary>
/// A program's own project folder, which holds its settings files. The tests' output folder gets
/// one appsettings.json for all the programs it references (which one depends on the build), so a
/// test that runs a program's host points its content root here.
/// </summary>
internal static class ProgramFolder
{
    public static string ContentRootArgument(string project)
    {
        var root = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(root.FullName, "Enterprise.sln")))
        {
            root = root.Parent!;
        }

        return "--contentRoot=" + Path.Combine(root.FullName, project);
    }
}
