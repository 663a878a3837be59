/*
 * Carries resource definitions together with file definitions and overwrites, the latter two keyed
 * by string.
 */
using System.Collections.Generic;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Handlers.Overwrites.Models;

namespace UiPath.ResourceBuilder.Helpers;

public sealed record FpsExportPayload(List<ResourceDefinition> ResourceDefinitions, Dictionary<string, FileDefinition> FileDefinitions, Dictionary<string, Overwrite> Overwrites);
