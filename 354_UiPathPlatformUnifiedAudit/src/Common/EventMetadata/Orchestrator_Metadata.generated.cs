/*
 * Registers the Orchestrator source as tenant-level audit metadata, unlike the other sources,
 * which go to the organization registry, by deserializing a fixed JSON description into an
 * AuditEventSource.
 */
using UiPath.Platform.UnifiedAudit.Common.Core.Events;
using System.Text.Json;

namespace UiPath.Platform.UnifiedAudit.Common.EventMetadata;

public static class Orchestrator_Metadata
{

    /// <summary>
    /// Called once from EventMetadata.Initialize, last of its initializers; calling it again would
    /// try to add the key Orchestrator a second time and throw from the dictionary.
    /// </summary>
    public static void Initialize()
    {
        // Covers User and DirectoryUser, each with Login and Create, plus Folders with Create,
        // Update, Delete and Assign; target names such as User repeat those of the Identity source
        // without any key clash, since only the source Name is a registry key.
        EventMetadata.AddTenantSource(JsonSerializer.Deserialize<AuditEventSource>("""
            {
              "Name": "Orchestrator",
              "EventTargets": [
                {
                  "Name": "User",
                  "EventTypes": [
                    {
                      "Name": "Login",
                      "Description": "This event captures a user login operation."
                    },
                    {
                      "Name": "Create",
                      "Description": "This event captures the creation of a new user."
                    }
                  ]
                },
                {
                  "Name": "DirectoryUser",
                  "EventTypes": [
                    {
                      "Name": "Login",
                      "Description": "This event captures a directory user login operation."
                    },
                    {
                      "Name": "Create",
                      "Description": "This event captures the creation of a new directory user."
                    }
                  ]
                },
                {
                  "Name": "Folders",
                  "EventTypes": [
                    {
                      "Name": "Create",
                      "Description": "Create folder."
                    },
                    {
                      "Name": "Update",
                      "Description": "Update folder."
                    },
                    {
                      "Name": "Delete",
                      "Description": "Delete folder."
                    },
                    {
                      "Name": "Assign",
                      "Description": "Assign user/group to folder."
                    }
                  ]
                }
              ]
            }
            
            """));
    }
}
