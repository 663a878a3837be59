/*
 * Record describing one package binding: its type, linked activity IDs, invoked-activity bindings,
 * named properties, metadata and nested sub-bindings.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Contracts.PackageBindings;

public record Binding(string GeneratedName, BindingType Type, List<string> ActivityIds, List<InvokedActivityBinding> InvokedActivitiesDictionary, Dictionary<string, BindingProperty> Value, Dictionary<string, string> Metadata, List<Binding> SubBindings);
