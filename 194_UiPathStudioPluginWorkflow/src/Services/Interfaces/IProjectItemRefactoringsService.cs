using System.Collections.Generic;
using System.IO.Abstractions;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using System;
using UiPath.Project;
using UiPath.Shared;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

public interface IProjectItemRefactoringsService
{
    Task RemapFileReferences(IDictionary<string, IProjectItem> renamedItems);
}
