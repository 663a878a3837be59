/*
 * Marks an object that exposes a designer ModelItem.
 */
using System.Activities.Presentation.Model;

namespace UiPath.Shared.Activities.Design.Controls
{
    internal interface IModelItemOwner
    {
        ModelItem ModelItem { get; }
    }
}
