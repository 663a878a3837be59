/*
 * Registers the oms source as organization-level audit metadata by deserializing a fixed JSON
 * description into an AuditEventSource keyed by its Name, oms.
 */
using System.Text.Json;
using UiPath.Platform.UnifiedAudit.Common.Core.Events;

namespace UiPath.Platform.UnifiedAudit.Common.EventMetadata;

public static class oms_Metadata
{
    /// <summary>
    /// Runs second in EventMetadata.Initialize, after Identity; calling it again would add the key
    /// oms twice and make the dictionary throw.
    /// </summary>
    public static void Initialize()
    {
        // Both targets have the same three event types, Create, Update and Delete, each with a
        // Description; the Tenant target here is data inside an organization-level source, not an
        // entry in the tenant registry.
        EventMetadata.AddOrgSource(JsonSerializer.Deserialize<AuditEventSource>("""
            {
              "Name": "oms",
              "EventTargets": [
                {
                  "Name": "Organization",
                  "EventTypes": [
                    {
                      "Name": "Create",
                      "Description": "Organization creation."
                    },
                    {
                      "Name": "Update",
                      "Description": "Organization update."
                    },
                    {
                      "Name": "Delete",
                      "Description": "Organization deletion."
                    }
                  ]
                },
                {
                  "Name": "Tenant",
                  "EventTypes": [
                    {
                      "Name": "Create",
                      "Description": "Tenant creation."
                    },
                    {
                      "Name": "Update",
                      "Description": "Tenant update."
                    },
                    {
                      "Name": "Delete",
                      "Description": "Tenant deletion."
                    }
                  ]
                }
              ]
            }
            """));
    }
}
