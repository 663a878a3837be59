/*
 * Registers the Identity source as organization-level audit metadata by deserializing a fixed JSON
 * description of its targets and event types into an AuditEventSource.
 */
using System.Text.Json;
using UiPath.Platform.UnifiedAudit.Common.Core.Events;

namespace UiPath.Platform.UnifiedAudit.Common.EventMetadata;

public static class Identity_Metadata
{
    /// <summary>
    /// Meant to run once through EventMetadata.Initialize; a second direct call would add the name
    /// Identity again and make the dictionary throw.
    /// </summary>
    public static void Initialize()
    {
        // The JSON lists three targets, User with Login, Invite and Create, DirectoryUser with
        // Login and Create, and KmsCmk with KmsUpdate, which alone has no Description; the
        // registry key is the top-level Name, Identity.
        EventMetadata.AddOrgSource(JsonSerializer.Deserialize<AuditEventSource>("""
            {
              "Name": "Identity",
              "EventTargets": [
                {
                  "Name": "User",
                  "EventTypes": [
                    {
                      "Name": "Login",
                      "Description": "This event captures a user login operation."
                    },
                    {
                      "Name": "Invite",
                      "Description": "This event captures an invitation sent to a user to join an organization."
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
                  "Name": "KmsCmk",
                  "EventTypes": [
                    {
                      "Name": "KmsUpdate"
                    }
                  ]
                }
              ]
            }
            
            """));
    }
}
