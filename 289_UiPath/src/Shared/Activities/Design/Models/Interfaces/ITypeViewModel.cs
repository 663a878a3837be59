/*
 * Exposes a ModelItem together with the full set of keys it offers, and a way to add one special
 * key to that set.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;

namespace UiPath.Shared.Activities.Design.Models.Interfaces
{
    internal interface ITypeViewModel
    {
        ModelItem ModelItem { get; }

        IEnumerable<string> AllKeys { get; }

        void AddSpecialKey(string value);
    }
}
