/*
 * Holds the settings that describe a project template, such as its naming, dependencies, entry
 * points, target framework, expression language and runtime flags. It has no behaviour of its own.
 * FileInfoCollection is its only property with a Json.NET attribute, and only three properties
 * start from non-default values.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Shared;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project;

public sealed class TemplateData
{
    public string DefaultProjectDescription { get; set; }

    public string DefaultProjectName { get; set; }

    public Dictionary<string, string> Dependencies { get; set; }

    public string Description { get; set; }

    public TemplateDisplayPriority DisplayPriority { get; set; }

    public string ExceptionHandlerWorkflow { get; set; }

    public string IconUri { get; set; }

    public bool IsBlank { get; set; }

    public string Label { get; set; }

    public string MainFile { get; set; }

    public List<EntryPoint> EntryPoints {get;set;}
    
    public List<ProjectEntitiesStoreData> EntitiesStores { get; set; }
    
    public string Name { get; set; }

    public string NewTemplateTitle { get; set; }

    public List<string> PrivateFiles { get; set; }

    public OutputType OutputType { get; set; }

    public ProjectProfile ProjectProfile { get; set; }

    public ExpressionLanguage ExpressionLanguage { get; set; }

    public TargetFramework TargetFramework { get; set; }

    /// <summary>
    /// This is nullable, so a template that leaves it unset stays distinct from one that sets it to
    /// false.
    /// </summary>
    public bool? ModernBehavior { get; set; }
    
    public bool SupportsPersistence { get; set; }
    
    public PipType PipType { get; set; }

    public bool ReadyForPiP { get; set; }

    public bool StartsInPiP { get; set; }

    public bool IsAttended { get; set; }

    /// <summary>
    /// ItemConverterType makes Json.NET apply ProjectFileInfoConverter to each list element rather
    /// than to the list itself. The list starts empty, so a new instance has no null here.
    /// </summary>
    [JsonProperty(ItemConverterType = typeof(ProjectFileInfoConverter))]
    public List<ProjectFileInfo> FileInfoCollection { get; set; } = [];

    /// <summary>
    /// Unlike most of the bool flags, this defaults to true, so a template that never sets it still
    /// requires user interaction.
    /// </summary>
    public bool RequiresUserInteraction { get; set; } = true;
    
    public string SourceProjectName { get; set; }

    public bool IsLocalized { get; set; }

    /// <summary>
    /// This also defaults to true, so a template counts as pausable unless it sets this to false.
    /// </summary>
    public bool IsPausable { get; set; } = true;
    
    public Uri PackageIconUrl { get; set; }
    
    public bool AutoDispose { get; set; }
}
