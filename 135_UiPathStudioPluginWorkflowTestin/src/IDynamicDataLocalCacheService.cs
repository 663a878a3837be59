/*
 * Contract keyed by variation file path: set a project directory, add or remove path-to-Guid job
 * mappings, and read rows as name-to-value dictionaries.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Testing.Contracts.DataVariation;
public interface IDynamicDataLocalCacheService
{
    void InitializeProject(string projectDirectory);

    void AddMapping(string variationFilePath, Guid jobId);

    bool RemoveMapping(string variationFilePath);

    List<Dictionary<string, object>> ReadData(string variationFilePath);
}
