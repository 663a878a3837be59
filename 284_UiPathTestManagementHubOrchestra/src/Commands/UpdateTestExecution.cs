/*
 * Points the test execution with the given Guid at a test set execution, and carries the inherited
 * Version bytes.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class UpdateTestExecution : VersionedEntityCommand
{
    /// <summary>
    /// The constructor takes a non-nullable test set execution id, so an instance built through it
    /// always has one.
    /// </summary>
    public UpdateTestExecution(
        Guid id,
        Guid testSetExecutionId,
        byte[] version)
    {
        this.Id = id;
        this.TestSetExecutionId = testSetExecutionId;
        this.Version = version;
    }

    public Guid Id { get; set; }
    
    /// <summary>
    /// The property is nullable, so a value set after construction may clear the link.
    /// </summary>
    public Guid? TestSetExecutionId { get; set; }
}
