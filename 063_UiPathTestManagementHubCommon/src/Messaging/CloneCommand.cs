/*
 * Clone command carrying source id, new name and include options of type T, scoped by project and
 * tenant ids.
 */
using System;
namespace UiPath.TestManagementHub.Common.Messaging
{
    public class CloneCommand<T> : CommandBase where T : class
    {
        public string Name { get; set; }
        public Guid SourceId { get; set; }
        public Guid ProjectId { get; set; }
        public Guid TenantId { get; set; }
        public T Includes { get; set; }
    }
}
