/*
 * Translates between binding resources and solution resources in both directions: GetBindingType
 * turns a kind string plus an optional type string into a BindingsResourceType, while
 * ToResourceKind and ToResourceType map a binding resource back to a WellKnownKinds value and a
 * solution type string. Triggers need separate handling because their kind alone does not tell
 * them apart, so the type string chooses among them. Unmatched input yields Unknown or null rather
 * than an exception. The only state is read-only lookup data set up at type load.
 */
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using UiPath.ResourceBuilder.Models.Enums;
using UiPath.Solutions.Core.Abstractions.Bindings;

namespace UiPath.ResourceBuilder.Models.Bindings;

public static class SolutionToBindingMapper
{
    /// <summary>
    /// Lookup is case-insensitive, so "QUEUETRIGGER" still resolves to QueueTrigger. The keys equal
    /// the trigger strings ToResourceType returns, so those strings map back when the kind is
    /// Trigger.
    /// </summary>
    private static readonly Dictionary<string, BindingsResourceType> _triggerMappings = new(StringComparer.OrdinalIgnoreCase)
    {
        ["queueTrigger"] = BindingsResourceType.QueueTrigger,
        ["connectedEventTrigger"] = BindingsResourceType.EventTrigger,
        ["timeTrigger"] = BindingsResourceType.TimeTrigger
    };
    
    /// <summary>
    /// Values must stay lowercase because the Map*SubType methods lowercase their input before
    /// matching, so an uppercase constant here could never match.
    /// </summary>
    private static class BindingSubType
    {
        public const string Agent = "agent";
        public const string ProcessOrchestration = "processorchestration";
        public const string Api = "api";
        public const string Process = "process";
        public const string WebApp = "webapp";
        
        public const string Text = "text";
        public const string Bool = "bool";
        public const string Credential = "credential";
        public const string Integer = "integer";
        
        public const string Orchestrator = "orchestrator";
        public const string Amazon = "amazon";
        public const string Azure = "azure";
    }
    
    private static class SolutionResourceType
    {
        public const string QueueTrigger = "queueTrigger";
        public const string ConnectedEventTrigger = "connectedEventTrigger";
        public const string TimeTrigger = "timeTrigger";
        
        public const string OrchestratorBucket = "orchestratorBucket";
        public const string AzureBucket = "azureBucket";
        public const string AmazonBucket = "amazonBucket";
        
        public const string CredentialAsset = "credentialAsset";
        public const string StringAsset = "stringAsset";
        public const string IntegerAsset = "integerAsset";
        public const string BooleanAsset = "booleanAsset";
        
        public const string BusinessRule = "businessRule";
        
        public const string Process = "process";
        public const string ProcessOrchestration = "processOrchestration";
        public const string WebApp = "webApp";
        public const string Agent = "agent";
        public const string TestAutomationProcess = "testAutomationProcess";
        
        public const string Api = "api";
    }
    
    /// <summary>
    /// A Trigger kind (any casing) with a known type returns the mapped trigger, e.g. ("trigger",
    /// "timeTrigger") gives TimeTrigger. Any other input falls through to parsing the kind as an
    /// enum name, e.g. "queue" parses case-insensitively. A null kind fails both checks and yields
    /// Unknown.
    /// </summary>
    public static BindingsResourceType GetBindingType(string resourceKind, string resourceType)
    {
        var kind = resourceKind;
                    
        // use separate resourceType for triggers
        if (string.Equals(kind, WellKnownKinds.Trigger.ToString(), StringComparison.OrdinalIgnoreCase) &&
            resourceType is not null &&
            _triggerMappings.TryGetValue(resourceType, out var triggerType))
        {
            return triggerType;
        }
        
        if (Enum.TryParse<BindingsResourceType>(resourceKind, ignoreCase: true, out var parsed))
        {
            return parsed;
        }

        return BindingsResourceType.Unknown;
    }
    
    /// <summary>
    /// With dependencyKind set, event and queue triggers map to the resource they depend on
    /// (IntegrationService, Queue) instead of Trigger. Types not listed, including AppsTrigger,
    /// give null.
    /// </summary>
    public static WellKnownKinds? ToResourceKind(
        BindingsResource<BaseMetadata> bindingResource,
        bool dependencyKind = false)
    {
        return bindingResource.ResourceType switch
        {
            BindingsResourceType.Queue => WellKnownKinds.Queue,
            BindingsResourceType.Asset => WellKnownKinds.Asset,
            BindingsResourceType.Bucket => WellKnownKinds.Bucket,
            BindingsResourceType.Process => WellKnownKinds.Process,
            BindingsResourceType.TaskCatalog => WellKnownKinds.TaskCatalog,
            BindingsResourceType.Entity => WellKnownKinds.Entity,
            BindingsResourceType.Connection => WellKnownKinds.Connection,
            BindingsResourceType.TimeTrigger => WellKnownKinds.Trigger,
            BindingsResourceType.EventTrigger => dependencyKind ? WellKnownKinds.IntegrationService: WellKnownKinds.Trigger,
            BindingsResourceType.QueueTrigger => dependencyKind ? WellKnownKinds.Queue: WellKnownKinds.Trigger,
            BindingsResourceType.BusinessRule => WellKnownKinds.BusinessRule,
            BindingsResourceType.MCPServer => WellKnownKinds.MCPServer,
            BindingsResourceType.Index => WellKnownKinds.Index,
            BindingsResourceType.MemorySpace => WellKnownKinds.MemorySpace,
            _ => (WellKnownKinds?)null
        };
    }
    
    /// <summary>
    /// Determines if a BindingsResource represents a trigger type
    /// </summary>
    /// <param name="bindingResource">The resource to check</param>
    /// <returns>True if the resource is a trigger, false otherwise</returns>
    public static bool IsTrigger(this BindingsResource<BaseMetadata> bindingResource)
    {
        // A null resource makes ResourceType null, which falls to the default arm and returns
        // false instead of throwing.
        return bindingResource?.ResourceType switch
        {
            BindingsResourceType.TimeTrigger or
            BindingsResourceType.EventTrigger or
            BindingsResourceType.QueueTrigger or
            BindingsResourceType.AppsTrigger => true,
            _ => false
        };
    }
    
    /// <summary>
    /// Trigger types are decided from ResourceType alone and returned before metadata is examined.
    /// </summary>
    public static string ToResourceType(BindingsResource<BaseMetadata> src)
    {
        var triggerType = src.ResourceType switch
        {
            BindingsResourceType.TimeTrigger => SolutionResourceType.TimeTrigger,
            BindingsResourceType.QueueTrigger => SolutionResourceType.QueueTrigger,
            BindingsResourceType.EventTrigger => SolutionResourceType.ConnectedEventTrigger,
            _ => null
        };

        if (triggerType != null)
            return triggerType;

        // attempt to map subtype based properties to resource type, this is a best effort mapping
        if (src.Metadata is SubtypedMetadata subtyped)
        {
            // Only Process, Asset and Bucket have subtype mappings. Every other type, and an
            // unmatched subtype, returns null.
            return src.ResourceType switch
            {
                BindingsResourceType.Process => MapProcessSubType(subtyped.SubType),
                BindingsResourceType.Asset => MapAssetSubType(subtyped.SubType),
                BindingsResourceType.Bucket => MapBucketSubType(subtyped.SubType),
                _ => null
            };
        }   
        
        // Reached when the type is not a trigger and the metadata is not SubtypedMetadata.
        return null;
    }

    /// <summary>
    /// The input is lowercased before matching, e.g. "WebApp" becomes "webapp" and returns
    /// "webApp". A null subtype returns null.
    /// </summary>
    private static string MapProcessSubType(string subType)
    {
        return subType?.ToLower() switch
        {
            BindingSubType.Agent => SolutionResourceType.Agent,
            BindingSubType.ProcessOrchestration => SolutionResourceType.ProcessOrchestration,
            BindingSubType.Api => SolutionResourceType.Api,
            BindingSubType.Process => SolutionResourceType.Process,
            BindingSubType.WebApp => SolutionResourceType.WebApp,
            _ => null
        };
    }

    /// <summary>
    /// The asset subtype names differ from the result names, e.g. "Text" gives "stringAsset" and
    /// "Bool" gives "booleanAsset".
    /// </summary>
    private static string MapAssetSubType(string subType)
    {
        return subType?.ToLower() switch
        {
            BindingSubType.Text => SolutionResourceType.StringAsset,
            BindingSubType.Bool => SolutionResourceType.BooleanAsset,
            BindingSubType.Credential => SolutionResourceType.CredentialAsset,
            BindingSubType.Integer => SolutionResourceType.IntegerAsset,
            _ => null
        };
    }
    
    /// <summary>
    /// For example "Azure" is lowercased to "azure" and returns "azureBucket". Unknown providers
    /// give null.
    /// </summary>
    private static string MapBucketSubType(string subType)
    {
        return subType?.ToLower() switch
        {
            BindingSubType.Orchestrator => SolutionResourceType.OrchestratorBucket,
            BindingSubType.Amazon => SolutionResourceType.AmazonBucket,
            BindingSubType.Azure => SolutionResourceType.AzureBucket,
            _ => null
        };
    }
}
