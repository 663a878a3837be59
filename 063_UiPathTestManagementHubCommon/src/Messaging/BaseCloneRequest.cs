/*
 * Request to clone the item with SourceId under a new Name, with options of type T.
 */
using System;
namespace UiPath.TestManagementHub.Common.Messaging
{
    public class BaseCloneRequest<T> where T : class
    {
        public string Name { get; set; }
        public Guid SourceId { get; set; }
        public T Includes { get; set; }
    }
}
