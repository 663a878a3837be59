using System.Activities.Expressions;
using System.Activities;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System;
using UiPath.Activities.Contracts;
using UiPath.Shared;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

public interface IXamlMigrationService
{
    void ApplyMigration(ActivityBuilder activityBuilder);

    void ApplyMigration(string fileName);

    void ApplyMigration(System.Activities.Activity activity);

    void LoadMigrations(IAssemblyContainer assemblyContainer);
}
