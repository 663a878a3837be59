/*
 * Defines a solution tree node that also exposes a string Location.
 */
using UiPath.Studio.Contracts.Interfaces;

namespace UiPath.Studio.Solutions.Models {
    public interface ISolutionItem: ITreeModel<ISolutionItem> {

        string Location { get; }
    }
}
