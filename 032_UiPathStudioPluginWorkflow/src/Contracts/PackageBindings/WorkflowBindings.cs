/*
 * Record grouping the package bindings found in one workflow, keyed by its relative path.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Contracts.PackageBindings;

public record WorkflowBindings(string RelativePath, IEnumerable<Binding> Bindings);
