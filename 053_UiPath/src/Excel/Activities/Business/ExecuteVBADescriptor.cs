/*
 * Holds one list of untyped argument objects, empty on creation.
 */
using System.Collections.Generic;

namespace UiPath.Excel.Activities.Business
{
    public class ExecuteVBADescriptor
    {
        public List<object> Arguments { get; } = new List<object>();
    }
}
