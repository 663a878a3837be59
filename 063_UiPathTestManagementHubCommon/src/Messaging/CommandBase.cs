/*
 * Root command type supplying a virtual correlation id that subclasses may override.
 */
using UiPath.TestManagementHub.Common.Messaging;
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Messaging
{
    public abstract class CommandBase : ICommand
    {
        public virtual Guid CorrelationId { get; set; }
    }
}
