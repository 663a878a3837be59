using Microsoft.VisualBasic.Activities;
using System.Activities.Presentation.Hosting;
using System.Activities;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Threading;
using System;
using UiPath.Shared;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.JitAssemblyCompiler;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

public interface ICollectibleAssemblyRepository
{
    void Dispose();

    IEnumerable<Assembly> GetReferencedAssemblies();

    void RegisterLocalAssembly(Assembly assembly);

    void UnregisterLocalAssembly(Assembly assembly);
}
