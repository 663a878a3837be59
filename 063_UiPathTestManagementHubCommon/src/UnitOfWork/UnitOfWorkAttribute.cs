using UiPath.Scheduler.Core.Transactions;

namespace UiPath.TestManagementHub.Common.UnitOfWork;

/// <summary>
/// Defines whether this operation should run within an <see cref="IUnitOfWork"/></summary>
public class UnitOfWorkAttribute:Attribute
{
    /// <param name="enabled">whether uow will be enabled</param>
    /// <param name="reason">documents the reason for the value of enabled</param>
    /// <param name="readOnly">marks a service whose unit of work only reads</param>
    /// <param name="isTransactional">marks a service whose unit of work runs in a transaction</param>
    /// <param name="setTenant">marks a service whose unit of work sets the tenant of the operation</param>
    /// <param name="saveOnTransactionCompleted">marks a service whose changes are saved when the surrounding transaction completes</param>
    public UnitOfWorkAttribute(bool enabled = true, string reason = null, bool readOnly = false, bool isTransactional = false, bool setTenant = false, bool saveOnTransactionCompleted = false)
    {
        SaveOnTransactionCompleted = saveOnTransactionCompleted;
        IsTransactional = isTransactional;
        SetTenant = setTenant;
        // The reason text is only documentation and is not stored.
        Enabled = enabled;
        ReadOnly = readOnly;
    }
    public bool Enabled { get; }
    public bool ReadOnly { get; }
    public bool IsTransactional { get; }
    public bool SetTenant { get; }
    public bool SaveOnTransactionCompleted { get; }
    /// <summary>
    /// Marks a service whose unit of work runs in a transaction, set by name.
    /// </summary>
    public bool UseTransaction { get; set; }
}
