/*
 * Registers the Sample-Do-Not-Use source as organization-level audit metadata from a fixed JSON
 * description with one target, AuthorService.
 */
using System;
using System.Text.Json;
using UiPath.Platform.UnifiedAudit.Common.Core.Events;

namespace UiPath.Platform.UnifiedAudit.Common.EventMetadata;

public static class Sample_Do_Not_Use_Metadata
{
    public static void Initialize()
    {
        // Read appears twice; the second entry carries Version 2 and no other entry here has a
        // Version, so name alone does not single out an entry, and none of these event types has a
        // Description.
        EventMetadata.AddOrgSource(JsonSerializer.Deserialize<AuditEventSource>("""
            {
              "Name": "Sample-Do-Not-Use",
              "EventTargets": [
                {
                  "Name": "AuthorService",
                  "EventTypes": [
                    {
                      "Name": "Insert"
                    },
                    {
                      "Name": "Delete"
                    },
                    {
                      "Name": "Read.All"
                    },
                    {
                      "Name": "Read"
                    },
                    {
                      "Name": "Read",
                      "Version": 2
                    },
                    {
                      "Name": "Update"
                    }
                  ]
                }
              ]
            }
            
            """));
    }
}
