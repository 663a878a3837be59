
using Microsoft.CodeAnalysis;

using UiPath.Shared;
using Microsoft.CodeAnalysis.CSharp;
using System.Activities.Expressions;
using System.Activities;
using System.Reflection;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup;

public interface IFileCleaner
{
    void CleanupFile();
}
