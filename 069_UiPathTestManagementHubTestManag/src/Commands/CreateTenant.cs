/*
 * Command with the new tenant's Id and name plus account data; AccountId is nullable, so it may be
 * absent.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands
{
    public class CreateTenant : CommandBase
    {
        public Guid Id { get; set; }
        public Guid? AccountId { get; set; }
        public string TenantName { get; set; }
        public string AccountName { get; set; }
    }
}
