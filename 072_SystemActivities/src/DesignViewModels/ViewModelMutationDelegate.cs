/*
 * Delegate for a view model mutation that returns a list of property names.
 */
using System.Collections.Generic;

namespace System.Activities.DesignViewModels
{
    internal delegate IReadOnlyList<string> ViewModelMutationDelegate();
}
