using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System;
using UiPath.Studio.Plugin.Workflow.Solutions;

namespace UiPath.Studio.Plugin.Workflow.Presentation.SolutionResource;

public interface IResourceSearchModel
{
    Resource Resource { get; }

    IResourceSearchModel Parent { get; }
}
