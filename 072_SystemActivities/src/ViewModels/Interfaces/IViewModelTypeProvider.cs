/*
 * Returns TypeInformation entries.
 */
using System.Collections.Generic;

namespace System.Activities.ViewModels.Interfaces;

public interface IViewModelTypeProvider
{
    IEnumerable<TypeInformation> GetTypes();
}
