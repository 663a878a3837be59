/*
 * Clone request that also carries a project id.
 */
using System;
namespace UiPath.TestManagementHub.Common.Messaging
{

    public class CloneRequest<T> : BaseCloneRequest<T> where T : class
    {
        public Guid ProjectId { get; set; }
    }


}
