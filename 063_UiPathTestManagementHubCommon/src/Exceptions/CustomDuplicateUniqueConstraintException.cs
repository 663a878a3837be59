/*
 * Reports a unique-constraint violation with the fixed code DuplicateUniqueConstraint. The
 * overloads combine an optional inner exception with optional data. One of them stores the
 * offending entity under "duplicateKeyEntity", so DuplicateEntityDto can return it later.
 */
using System;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.Common.Exceptions;

public class CustomDuplicateUniqueConstraintException : CustomException
{
    public CustomDuplicateUniqueConstraintException(string message) : base(ApplicationErrorCode.DuplicateUniqueConstraint, message)
    {
    }

    public CustomDuplicateUniqueConstraintException(string message, Exception innerException) : base(ApplicationErrorCode.DuplicateUniqueConstraint, message, innerException)
    {
    }

    /// <summary>
    /// Stores violatingEntity under "duplicateKeyEntity". This is the only overload that fills the
    /// key DuplicateEntityDto reads, unless a caller puts that key in its own data.
    /// </summary>
    public CustomDuplicateUniqueConstraintException(string message, object violatingEntity, Exception innerException) 
        : base(ApplicationErrorCode.DuplicateUniqueConstraint, message, innerException, new KeyValuePair<string, object>("duplicateKeyEntity", violatingEntity))
    {
            
    }

    public CustomDuplicateUniqueConstraintException(string message, IDictionary<string, object> data) : base(ApplicationErrorCode.DuplicateUniqueConstraint, message, data)
    {
    }
    
    public CustomDuplicateUniqueConstraintException(string message, Exception innerException, IDictionary<string, object> data) : base(ApplicationErrorCode.DuplicateUniqueConstraint, message, innerException, data)
    {
    }

    public CustomDuplicateUniqueConstraintException(string message, KeyValuePair<string, object> data) : base(ApplicationErrorCode.DuplicateUniqueConstraint, message, data)
    {
    }
    
    public CustomDuplicateUniqueConstraintException(string message, Exception innerException, KeyValuePair<string, object> data) : base(ApplicationErrorCode.DuplicateUniqueConstraint, message, innerException, data)
    {
    }
    
    /// <summary>
    /// Reads the "duplicateKeyEntity" entry from Data through the non-generic IDictionary indexer,
    /// which yields null when no overload stored that key.
    /// </summary>
    public object DuplicateEntityDto => this.Data["duplicateKeyEntity"];

}
