/*
 * Command holding a JSON Patch document for type T, the target id, and an optional user id.
 */
using System;
using Microsoft.AspNetCore.JsonPatch;

namespace UiPath.TestManagementHub.Common.Messaging
{
    public class Patch<T> : CommandBase where T : class
    {
        public Guid Id { get; set; }
        public Guid? UserId { get; set; }
        public JsonPatchDocument<T> PatchDocument { get; set; }
    }
}
