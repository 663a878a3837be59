/*
 * Extends a resource identifier with an optional key for the folder that holds it.
 */
using System;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Resources;

public class ExportableResourceIdentifier : ResourceIdentifier
{
    public Guid? FolderKey { get; set; }
}
